/*
 * Applies the chosen variant's colour to the sibling Image; Awake runs before OnEnable, so the
 * first refresh already has the Image.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageColorVariant : ColorVariant
{
	private Image image;

	private int currentVariant;

	private void Awake()
	{
		image = GetComponent<Image>();
		initialized = true;
	}

	public override void RefreshColor(int _variant)
	{
		if (initialized)
		{
			image.color = variants[_variant].myColor;
		}
	}
}
