/*
 * Recolours the sibling RawImage; the variant is picked by its position in the array, not by the
 * entry's colorIndex field.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class RawImageColorVariant : ColorVariant
{
	private RawImage rawImage;

	private int currentVariant;

	private void Awake()
	{
		rawImage = GetComponent<RawImage>();
		initialized = true;
	}

	public override void RefreshColor(int _variant)
	{
		if (initialized)
		{
			rawImage.color = variants[_variant].myColor;
		}
	}
}
