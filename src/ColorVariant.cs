/*
 * Base for components that recolour a target from a theme. On enable, each one registers once
 * under categoryIndex with ColorVariantManager and applies that category's current colour index.
 */
using System;
using UnityEngine;

public abstract class ColorVariant : MonoBehaviour
{
	[Serializable]
	public struct Variant
	{
		public int colorIndex;

		public Color myColor;
	}

	public ColorVariantCategories enumType;

	public Variant[] variants;

	public bool initialized;

	public int categoryIndex;

	/// <summary>
	/// Prevents a second registration across disable and enable cycles, because unregistering
	/// happens only on destroy.
	/// </summary>
	private bool registered;

	private void OnEnable()
	{
		Register();
		RefreshColor(ColorVariantManager.GetColorIndex(categoryIndex));
	}

	private void OnDestroy()
	{
		ColorVariantManager.UnregisterColorVariant(categoryIndex, this);
	}

	private void Register()
	{
		if (!registered)
		{
			ColorVariantManager.RegisterColorVariant(categoryIndex, this);
			registered = true;
		}
	}

	public abstract void RefreshColor(int _variant);
}
