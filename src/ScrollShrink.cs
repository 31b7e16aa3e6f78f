/*
 * Scales each ScrollShrinkItem under the scroll content every frame by its horizontal distance
 * from the viewport's pivot, then sends the arrow animators an On or Off trigger. Initialize
 * caches the ScrollRect parts and item list that Update reads, so items added later are scaled
 * only after Initialize runs again.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class ScrollShrink : MonoBehaviour
{
	public enum Directions
	{
		Horizontal,
		Vertical
	}
	public Directions direction;
	public Animator leftArrowAnim, rightArrowAnim; 			// optionally set arrow animation so it appears the content is scrolleable in an obvious way


	public float edgeShrinkProximity = 100.0f;

	private ScrollRect scrollRect;
	private RectTransform rectTransform;
	private RectTransform content;
	private RectTransform viewport;

	private ScrollShrinkItem[] scrollItems;

	private bool showLeftArrow, showRightArrow;

	private float delta, absDelta, scale;

	private void Awake()
	{
		Initialize ();
	}

	private void OnEnable()
	{
		Initialize ();
	}

	public void Initialize()
	{
		scrollRect = GetComponent<ScrollRect> ();
		content = scrollRect.content;
		viewport = scrollRect.viewport;

		scrollItems = content.GetComponentsInChildren<ScrollShrinkItem>(true);
	}

	private void Update () {
		for (int i = 0; i < scrollItems.Length; i++) {
			if (scrollItems [i] == null)
				continue;

			// Offset from the viewport pivot along x, e.g. a viewport 400 wide with pivot 0.5
			// measures from 200.
			delta = scrollItems [i].rectTransform.anchoredPosition.x + content.anchoredPosition.x - (viewport.sizeDelta.x * viewport.pivot.x);

			absDelta = Mathf.Abs(delta);

			// With proximity 100, a distance of 20 gives 0.8 and a distance of 70 gives 0.3, which
			// clamps to 0.5, so items never shrink below half size.
			scale = Mathf.Clamp((edgeShrinkProximity - absDelta)/edgeShrinkProximity, 0.5f, 1.0f);

			scrollItems [i].SetScale (scale);
		}


		showLeftArrow = showRightArrow = false;

		if (leftArrowAnim)
		{
			leftArrowAnim.SetTrigger(showLeftArrow ? "On" : "Off");
		}

		if (rightArrowAnim)
		{
			rightArrowAnim.SetTrigger(showRightArrow ? "On" : "Off");
		}
	}
}
