/*
 * Drives an on-screen thumbstick from InputHandler events. Touch down shows it at the touch point.
 * Movement places the inner knob and publishes a normalised axis through OnAxisChange, and touch
 * up hides it and publishes zero. The stick is placed with anchors given as fractions of the
 * screen, and the knob with anchors inside its parent, where 0.5 is the centre. Start subscribes
 * and then deactivates the object; the subscriptions remain, so the next touch turns it back on.
 */
using System;
using UnityEngine;

public class JoyStick : MonoBehaviour
{
    public delegate void AxisChange(Vector2 axis);

    [SerializeField]
	private RectTransform foregroundJoystick;

	public static JoyStick instance;

    [SerializeField, Range(0f, 1f)]
    private float maxScreenPos;

    [SerializeField, Range(0f, 5f)]
    private float maxRangeFromCentre;

    public static JoyStick.AxisChange OnAxisChange = null;

	private Vector2 realAxis = default(Vector2);

	private RectTransform m_trans;

	private Vector2 screenRes;

	private Vector2 movementRect;

	private Vector2 thumbstickAnchor;

	private Vector2 foreGroundThumbstickAnchor;

	private Vector2 touchStart;

	private void Awake()
	{
		JoyStick.instance = this;
	}

	private void Start()
	{
		this.m_trans = base.GetComponent<RectTransform>();
		this.screenRes.x = Screen.width;
		this.screenRes.y = Screen.height;
		InputHandler.onTouchMove += this.UpdateJoystick;
		InputHandler.onTouchUp += this.DisableThumbstick;
		InputHandler.onTouchDown += this.EnableThumbstick;
		base.gameObject.SetActive(false);
		// Half the parent rect's size, so a finger offset of that much moves the knob one full
		// anchor unit from the centre.
		this.movementRect = this.foregroundJoystick.parent.GetComponent<RectTransform>().rect.size * 0.5f;
	}

	public void ForceFoystickValue(Vector2 dir)
	{
		// Moves the recorded start against dir by half of ScaleVec(dir, screenRes), so the next
		// move reads as pushed toward dir.
		this.touchStart -= IcyUtils.ScaleVec(dir, this.screenRes) * 0.5f;
	}

	private void UpdateJoystick(Vector2 startPos, Vector2 currentPos)
	{
		this.thumbstickAnchor.x = this.touchStart.x / this.screenRes.x;
		this.thumbstickAnchor.y = this.touchStart.y / this.screenRes.y;
		// Checked on each move rather than on touch down, so a stick begun too high stays visible
		// until the first move.
		if (this.thumbstickAnchor.y > 1f - this.maxScreenPos)
		{
			base.gameObject.SetActive(false);
		}
		else
		{
			this.foreGroundThumbstickAnchor.x = (currentPos.x - this.touchStart.x) / this.movementRect.x;
			this.foreGroundThumbstickAnchor.y = (currentPos.y - this.touchStart.y) / this.movementRect.y;
			// With movementRect.x 100 and the finger 150 to the right, the offset is 1.5. With
			// maxRangeFromCentre 1 it clamps to 1, giving axis (1, 0) and knob anchor x 1.5.
			this.foreGroundThumbstickAnchor = Vector2.ClampMagnitude(this.foreGroundThumbstickAnchor, this.maxRangeFromCentre);
			this.realAxis = this.foreGroundThumbstickAnchor / this.maxRangeFromCentre;
			this.foreGroundThumbstickAnchor.x += 0.5f;
			this.foreGroundThumbstickAnchor.y += 0.5f;
			this.m_trans.anchorMin = this.thumbstickAnchor;
			this.m_trans.anchorMax = this.thumbstickAnchor;
			this.foregroundJoystick.anchorMin = this.foreGroundThumbstickAnchor;
			this.foregroundJoystick.anchorMax = this.foreGroundThumbstickAnchor;
			if (JoyStick.OnAxisChange != null)
			{
				JoyStick.OnAxisChange(this.realAxis);
			}
		}
	}

	private void DisableThumbstick()
	{
		base.gameObject.SetActive(false);
		this.realAxis.x = 0f;
		this.realAxis.y = 0f;
		if (JoyStick.OnAxisChange != null)
		{
			JoyStick.OnAxisChange(this.realAxis);
		}
	}

	private void EnableThumbstick()
	{
		base.gameObject.SetActive(true);
		// Anchors come from the touch point divided by the screen size cached in Start.
		this.touchStart = InputHandler.GetTouchPos();
		this.thumbstickAnchor.x = this.touchStart.x / this.screenRes.x;
		this.thumbstickAnchor.y = this.touchStart.y / this.screenRes.y;
		this.foreGroundThumbstickAnchor.x = 0.5f;
		this.foreGroundThumbstickAnchor.y = 0.5f;
		this.realAxis = this.foreGroundThumbstickAnchor / this.maxRangeFromCentre;
		this.m_trans.anchorMin = this.thumbstickAnchor;
		this.m_trans.anchorMax = this.thumbstickAnchor;
		this.foregroundJoystick.anchorMin = new Vector2(0.5f, 0.5f);
		this.foregroundJoystick.anchorMax = new Vector2(0.5f, 0.5f);
	}
}
