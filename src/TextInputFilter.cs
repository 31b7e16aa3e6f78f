/*
 * Trims an input field's text to a character limit and clears it completely if it contains any
 * listed word, matching without regard to case.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextInputFilter : MonoBehaviour
{
	[SerializeField]
	private InputField inputText;
	[SerializeField]
	private string[] profanitiesToFilter;
	[SerializeField]
	private int characterLimit = 16;

	private void Awake()
	{
		// Lower-casing the list once here lets FilterTextNow compare it against a lower-cased copy
		// of the text.
		for (int i = 0; i < profanitiesToFilter.Length; ++i)
		{
			profanitiesToFilter[i] = profanitiesToFilter[i].ToLower();
		}
	}

	public void FilterTextNow()
	{
		// Truncation runs first, so only the first characterLimit characters (16 by default) are
		// checked for listed words.
		if (inputText.text.Length > characterLimit)
		{
			inputText.text = inputText.text.Substring(0, characterLimit);
		}

		for (int i = 0; i < profanitiesToFilter.Length; ++i)
		{
			if (inputText.text.ToLower().Contains(profanitiesToFilter[i]))
			{
				inputText.text = string.Empty;
				break;
			}
		}
	}
}
