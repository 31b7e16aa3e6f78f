/*
 * Holds a global bubble colour choice and a rarity colour choice.
 */
using UnityEngine;

public class DebugColorVariant : MonoBehaviour
{
	public BubbleColorTypes globalBubbleColor;

	public RarityColorTypes globalRarityColor;
}
