/*
 * Fills the Text label with the table row csvLineNo in the current language, switching font,
 * scaling size and filling in numbered placeholders.
 */
using UnityEngine;

public class UILocTextLabel : UILabelBase
{
	public int csvLineNo = 1;

	public bool isTranslated;

	private int originalTextSize;

	private bool hasBeenResized;

	private string[] substituteStrings;

	private void Start()
	{
		RefreshText();
	}

	public void RefreshText()
	{
		// Labels not marked as translated keep their text as set in the editor.
		if (!isTranslated)
		{
			return;
		}
		if (LocManager.instance.Get(csvLineNo, out string _output, out var _useExtraSupportFont, out var _overrideFontSizePercentage))
		{
			if (string.IsNullOrEmpty(_output))
			{
				_output = "[MISSING!]";
			}
			if (textLabel == null)
			{
				// RefreshText can be called before this object's Awake has run, so the Text
				// component is fetched here first.
				Awake();
			}
			if (!hasBeenResized)
			{
				// The original size is taken only until the first resize, so every later scale
				// starts from it: with size 40 and 0.8 the label gets 32, and switching back
				// restores 40.
				originalTextSize = textLabel.fontSize;
			}
			if (_useExtraSupportFont)
			{
				textLabel.font = LocManager.instance.extraSupportFont;
			}
			else
			{
				textLabel.font = LocManager.instance.regularFont;
			}
			if (_overrideFontSizePercentage.HasValue)
			{
				hasBeenResized = true;
				textLabel.fontSize = (int)(_overrideFontSizePercentage * originalTextSize).Value;
			}
			else if (hasBeenResized)
			{
				textLabel.fontSize = originalTextSize;
			}
			if (substituteStrings != null)
			{
				for (int i = 0; i < substituteStrings.Length; i++)
				{
					// Replaces "[0]" with the first substitute, "[1]" with the second, and so on.
					_output = _output.Replace("[" + i + "]", substituteStrings[i]);
				}
			}
			textLabel.text = _output;
		}
		else
		{
			Debug.LogError("Invalid loc text on '" + base.gameObject.name + " CSV Line No '" + csvLineNo + "')", this);
		}
	}

	public void SetSubstituteStrings(string[] _subsituteStrings, bool _refreshText = false)
	{
		substituteStrings = _subsituteStrings;
		if (_refreshText)
		{
			RefreshText();
		}
	}

	public void SetCSVLineNo(int _csvLineNo)
	{
		csvLineNo = _csvLineNo;
		RefreshText();
	}
}
