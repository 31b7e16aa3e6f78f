/*
 * Scrolls the main texture offset of this object's own material copy every frame, optionally
 * swinging either axis along a sine wave; with no renderer the component turns itself off.
 */
using UnityEngine;

internal class ScrollingUVsWater : MonoBehaviour
{
	public Vector2 speed = Vector2.zero;

	private Material thisMaterial;

	private Vector2 offset;

	public float sinClampPercentage;

	public bool sinX;

	public bool sinY;

	private void Awake()
	{
		Renderer renderer = GetComponent<Renderer>();
		if (renderer == null)
		{
			Debug.LogError("Could not find renderer for '" + base.gameObject.name + "', disabling ScrollingUVs");
			enabled = false;
		}
		else
		{
			thisMaterial = renderer.material;
			offset = thisMaterial.mainTextureOffset;
		}
	}

	private void Update()
	{
		// The raw offset keeps growing at speed per second, while only the applied copy is bent,
		// so with sinX the x offset swings between minus and plus sinClampPercentage.
		offset += speed * Time.deltaTime;
		Vector2 appliedOffset = offset;
		if (sinX)
		{
			appliedOffset.x = Mathf.Sin(offset.x) * sinClampPercentage;
		}
		if (sinY)
		{
			appliedOffset.y = Mathf.Sin(offset.y) * sinClampPercentage;
		}
		thisMaterial.SetTextureOffset("_MainTex", appliedOffset);
	}
}
