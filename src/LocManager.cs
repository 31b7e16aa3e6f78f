/*
 * Loads a tab-separated table from Resources in which each row holds one text in every language,
 * keeps a single static instance, and answers lookups by one-based row number in the current
 * language. Awake loads the table, and Start applies the language saved in PlayerPrefs or the
 * default. Every language change pushes new text, links and images to the localised components
 * under this object. Lookups also report whether the current language needs the extra-support font
 * and a font size percentage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocManager : MonoBehaviour
{
	public class LanguageStrings
	{
		public string[] strings;

		public LanguageStrings(string[] _strings)
		{
			strings = _strings;
		}

		public string Get(Languages _language)
		{
			// Indexes by the enum's value, so table columns must follow the enum order, English
			// first.
			return strings[(int)_language];
		}
	}

	public enum Languages
	{
		English,
		French,
		Italian,
		German,
		Spanish,
		Chinese_Simplified,
		Chinese_Traditional,
		Japanese,
		Korean,
		Brazilian_Portuguese,
		Russian,
		Thai,
		Arabic
	}

	public const string locFileName = "Loc_Strings";

	private const string playerPrefsKey = "CurrentLanguage";

	[SerializeField]
	private Languages defaultLanguage;

	[SerializeField]
	private Languages[] fontChangeLanguages;

	public Font regularFont;

	public Font extraSupportFont;

	public Languages[] languagesToUseDifferentSizes;

	public float[] languageSizePercentages;

	private LanguageStrings[] allText;

	public static LocManager instance;

	public Languages currentLanguage { get; private set; }

	private void Awake()
	{
		// A second manager throws here, before instance and the table are replaced.
		if (instance != null)
		{
			throw new UnityException("Singleton instance already created");
		}
		instance = this;
		allText = GetLanguageStrings();
	}

	private void Start()
	{
		SetLanguage((Languages)PlayerPrefs.GetInt(playerPrefsKey, (int)defaultLanguage));
	}

	public static LanguageStrings[] GetLanguageStrings()
	{
		TextAsset textAsset = Resources.Load<TextAsset>(locFileName);
		if (textAsset == null)
		{
			throw new UnityException("Could not open CSV file Resources/" + locFileName);
		}
		string text = textAsset.text.Replace("\r\n", "\n");
		string[] lines = text.Split('\n');
		List<LanguageStrings> list = new List<LanguageStrings>();
		int languageCount = Enum.GetValues(typeof(Languages)).Length;
		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i];
			// Whitespace-only lines are skipped except a line that is exactly one space, so
			// skipped blank lines do not use up row numbers.
			if (!(line == " ") && string.IsNullOrEmpty(line.Trim()))
			{
				continue;
			}
			// Drops everything up to the first tab, treating the first column as a label; a line
			// without a tab keeps its whole text, since IndexOf gives -1.
			string[] columns = line.Substring(line.IndexOf('\t') + 1).Split('\t');
			// Extra columns are allowed, missing ones are not; the i in the message is the
			// zero-based index into the split lines.
			if (columns.Length < languageCount)
			{
				throw new UnityException("Error parsing 'Loc_Strings.csv' line " + i + ": Incorrect number of columns (has " + columns.Length + ", expected " + languageCount + "\n" + line);
			}
			list.Add(new LanguageStrings(columns));
		}
		return list.ToArray();
	}

	public void SetLanguage(Languages _language)
	{
		currentLanguage = _language;
		RefreshAllLocalizedText();
	}

	public void RefreshAllLocalizedText()
	{
		// Passing true also reaches inactive children, so hidden screens are up to date when they
		// are shown.
		UILocTextLabel[] textLabels = base.gameObject.GetComponentsInChildren<UILocTextLabel>(true);
		for (int i = 0; i < textLabels.Length; i++)
		{
			textLabels[i].RefreshText();
		}
		LocalisedURLOpener[] urlOpeners = base.gameObject.GetComponentsInChildren<LocalisedURLOpener>(true);
		for (int j = 0; j < urlOpeners.Length; j++)
		{
			urlOpeners[j].RefreshURL();
		}
		LocalisedImageSwitch[] imageSwitches = base.gameObject.GetComponentsInChildren<LocalisedImageSwitch>(true);
		for (int k = 0; k < imageSwitches.Length; k++)
		{
			imageSwitches[k].UpdateImage();
		}
	}

	public void SaveLanguageSelection()
	{
		PlayerPrefs.SetInt(playerPrefsKey, (int)currentLanguage);
		PlayerPrefs.Save();
	}

	public bool Get(int _csvLineNo, out string _output, out bool _useExtraSupportFont, out float? _overrideFontSizePercentage)
	{
		_useExtraSupportFont = false;
		_overrideFontSizePercentage = null;
		// Row numbers start at 1, so row 1 is allText[0]; 0 or anything past the last row returns
		// false with empty text.
		if (_csvLineNo < 1 || _csvLineNo > allText.Length)
		{
			_output = string.Empty;
			return false;
		}
		LanguageStrings languageStrings = allText[_csvLineNo - 1];
		_output = languageStrings.Get(currentLanguage);
		for (int i = 0; i < fontChangeLanguages.Length; i++)
		{
			if (fontChangeLanguages[i] == currentLanguage)
			{
				_useExtraSupportFont = true;
				break;
			}
		}
		// No break here, so if a language is listed twice the last percentage wins;
		// languageSizePercentages must line up index for index with languagesToUseDifferentSizes.
		for (int j = 0; j < languagesToUseDifferentSizes.Length; j++)
		{
			if (languagesToUseDifferentSizes[j] == currentLanguage)
			{
				_overrideFontSizePercentage = languageSizePercentages[j];
			}
		}
		return true;
	}

	public string Get(int _csvLineNo)
	{
		if (_csvLineNo < 1 || _csvLineNo > allText.Length)
		{
			return string.Empty;
		}
		return allText[_csvLineNo - 1].Get(currentLanguage);
	}

	/// <summary>
	/// The enum value is used directly as the one-based row number.
	/// </summary>
	public string Get(LocIDs _locID)
	{
		return Get((int)_locID);
	}

	public string GetLater(string _input)
	{
		return _input;
	}
}
