/*
 * Recolours the sibling UI Text; the initialized flag set in Awake guards calls that arrive before
 * the component has its Text.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextColorVariant : ColorVariant
{
	private Text text;

	private int currentVariant;

	private void Awake()
	{
		text = GetComponent<Text>();
		initialized = true;
	}

	public override void RefreshColor(int _variant)
	{
		if (initialized)
		{
			text.color = variants[_variant].myColor;
		}
	}
}
