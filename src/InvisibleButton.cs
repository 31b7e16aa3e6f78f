/*
 * Hides the object's Image and turns its Button into a tap-anywhere trigger: while the button is
 * interactable, any left click or touch that is not over a UI element invokes onClick.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InvisibleButton : MonoBehaviour
{
	private Image image;

	private Button button;

	private void Start()
	{
		image = GetComponent<Image>();
		button = GetComponent<Button>();
		if (image == null || button == null)
		{
			base.enabled = false;
			return;
		}
		image.enabled = false;
	}

	private void Update()
	{
		if (button.interactable && Input.GetMouseButtonDown(0) && !IsPointerOverUIObject())
		{
			button.onClick.Invoke();
		}
	}

	private bool IsPointerOverUIObject()
	{
		PointerEventData eventData = new PointerEventData(EventSystem.current);
		eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		List<RaycastResult> raycastResults = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventData, raycastResults);
		// Any raycast hit under the pointer counts as being over UI; the hidden Image is disabled,
		// so it does not block this trigger.
		return raycastResults.Count > 0;
	}
}
