/*
 * Writes scrollValue into the target sprite's material offset every physics step, advancing it by
 * scrollRate per second only when autoScroll is on.
 */
using UnityEngine;

public class SpriteScrollingUV : MonoBehaviour
{
	public SpriteRenderer target;

	public bool autoScroll;

	public Vector2 scrollValue;

	public Vector2 scrollRate;

	private Material mat;

	private Rect newUVRect;

	private void Awake()
	{
		mat = target.material;
	}

	private void FixedUpdate()
	{
		if (autoScroll)
		{
			scrollValue += scrollRate * Time.fixedDeltaTime;
		}
		mat.SetTextureOffset("_MainTex", scrollValue);
	}
}
