/*
 * On-screen joystick that, while a pointer is held on it, turns the pointer's offset from the
 * stick centre into an angle and moves the knob's anchors to show the direction. Releasing
 * recentres the knob, and CurrentRotation keeps its last value.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class VirtualThumbstick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public static VirtualThumbstick Instance = null;

	[Header("Thumbstick Rect")]
	public RectTransform thumbstick;

	public RectTransform knob;

	Camera uiCamera;

	public float CurrentRotation { get; set; }

	bool inputCurrentlyValid;

	void Awake()
	{
    if(Instance == null)
    {
      Instance = this;
    }

		uiCamera = Camera.main.GetUICamera();
	}

	void LateUpdate()
	{
		if(!inputCurrentlyValid)
		{
			return;
		}

		Vector2 currentPointerPosition = Input.mousePosition;

		Vector2 thumbstickPosition = uiCamera.WorldToScreenPoint(thumbstick.position);
		Vector2 pointerToThumbstick = currentPointerPosition - thumbstickPosition;

		// The offset is in pixels, so anything longer than one pixel becomes a unit vector: (30,
		// 40) clamps to (0.6, 0.8) and gives an angle of about 53 degrees.
		Vector2 clampedDirection = Vector2.ClampMagnitude(pointerToThumbstick, 1.0f);
	
		float angle = Mathf.Atan2(clampedDirection.y, clampedDirection.x);
		CurrentRotation = angle * Mathf.Rad2Deg;

		// Maps the -1..1 range to 0..1 anchors, so (0.6, 0.8) becomes (0.8, 0.9) and the knob sits
		// toward the edge of its parent rect.
		clampedDirection.x++;
		clampedDirection.y++;

		clampedDirection *= 0.5f;

		knob.anchorMax = clampedDirection;
		knob.anchorMin = clampedDirection;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		inputCurrentlyValid = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		inputCurrentlyValid = false;

		var center = new Vector2(0.5f, 0.5f);
		knob.anchorMax = center;
		knob.anchorMin = center;
	}
}
