/*
 * Turns Unity touch input into static events each frame. When the newest touch begins, it first
 * fires any handler registered through OnTouchNDown for the current finger count. It then follows
 * only the touch with fingerId 0, whose phase drives the down, move, move-delta, up and persist
 * events. Two begins closer than doubleTapTime also raise onDoubleTap. The tracked touch and found
 * flag are static, so IsTouching and GetTouchPos report the last Update's state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InputHandler : MonoBehaviour
{
    public static InputHandler instance = null;

    public static Action onTouchDown;

	public static Action onTouchUp;

	public static Action<Vector2, Vector2> onTouchMove;

	public static Action<Vector2> onTouchMoveDelta;

	public static Action onTouchPersist;

	public static Action onDoubleTap;

	private static Touch touchZero;

	private Touch testTouch;

	private float currentTouchStart;

	private float lastTouchStart;

	public float doubleTapTime;

	private static Vector2 touchStart = default(Vector2);

	private static bool found = false;

	private static Dictionary<int, Action> onTouchNDown = new Dictionary<int, Action>();

	private void Awake()
	{
		InputHandler.instance = this;
	}

	private void Update()
	{
		if (Input.touchCount > 0)
		{
			// Only the last touch is checked for Began; when a second finger lands, touchCount is
			// 2 and the handler registered for 2 runs.
			if (Input.GetTouch(Input.touchCount - 1).phase == TouchPhase.Began)
			{
				if (InputHandler.onTouchNDown.ContainsKey(Input.touchCount))
				{
					InputHandler.onTouchNDown[Input.touchCount]();
				}
			}
		}
		// Cleared every frame, so IsTouching turns false the frame after finger 0 lifts, while
		// touchZero keeps its last values.
		InputHandler.found = false;
		for (int i = 0; i < Input.touchCount; i++)
		{
			this.testTouch = Input.GetTouch(i);
			if (this.testTouch.fingerId == 0)
			{
				InputHandler.touchZero = this.testTouch;
				InputHandler.found = true;
				break;
			}
		}
		if (InputHandler.found)
		{
			if (InputHandler.touchZero.phase == TouchPhase.Began)
			{
				if (InputHandler.onTouchDown != null)
				{
					InputHandler.onTouchDown();
				}
				this.lastTouchStart = this.currentTouchStart;
				this.currentTouchStart = Time.time;
				// Compares the starts of the last two touches. Both begin at 0, so a first tap
				// earlier than doubleTapTime after launch also counts as a double tap.
				if (this.currentTouchStart - this.lastTouchStart < this.doubleTapTime)
				{
					if (InputHandler.onDoubleTap != null)
					{
						InputHandler.onDoubleTap();
					}
				}
				InputHandler.touchStart = InputHandler.touchZero.position;
			}
			else
			{
				if (InputHandler.touchZero.phase == TouchPhase.Ended || InputHandler.touchZero.phase == TouchPhase.Canceled)
				{
					if (InputHandler.onTouchUp != null)
					{
						InputHandler.onTouchUp();
					}
				}
				else
				{
					if (InputHandler.touchZero.phase == TouchPhase.Moved)
					{
						if (InputHandler.onTouchMove != null)
						{
							InputHandler.onTouchMove(InputHandler.touchStart, InputHandler.touchZero.position);
						}
						if (InputHandler.onTouchMoveDelta != null)
						{
							InputHandler.onTouchMoveDelta(InputHandler.touchZero.deltaPosition);
						}
					}
					// Runs for both Moved and Stationary phases, so it fires every frame the
					// finger stays down after its Began frame.
					if (InputHandler.onTouchPersist != null)
					{
						InputHandler.onTouchPersist();
					}
				}
			}
		}
	}

	public static bool IsTouching()
	{
		return InputHandler.found;
	}

	public static Touch GetTouchInfo()
	{
		return InputHandler.touchZero;
	}

	public static Vector2 GetTouchPos()
	{
		return InputHandler.touchZero.position;
	}

	/// <summary>
	/// Handlers for the same count are chained with +=; this class offers no way to remove one, and
	/// the static dictionary outlives scene loads.
	/// </summary>
	public static void OnTouchNDown(int n, Action func)
	{
		if (!InputHandler.onTouchNDown.ContainsKey(n))
		{
			InputHandler.onTouchNDown.Add(n, func);
		}
		else
		{
			InputHandler.onTouchNDown[n] += func;
		}
	}
}
