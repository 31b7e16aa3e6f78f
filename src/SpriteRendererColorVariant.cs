/*
 * Recolours the sibling SpriteRenderer with the colour at the given position in variants; an index
 * outside the array throws IndexOutOfRangeException.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteRendererColorVariant : ColorVariant
{
	private SpriteRenderer spriteRenderer;

	private int currentVariant;

	private void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		initialized = true;
	}

	public override void RefreshColor(int _variant)
	{
		if (initialized)
		{
			spriteRenderer.color = variants[_variant].myColor;
		}
	}
}
