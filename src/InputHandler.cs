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
		bool flag = Input.touchCount > 0;
		if (flag)
		{
			bool flag2 = Input.GetTouch(Input.touchCount - 1).phase == TouchPhase.Began;
			if (flag2)
			{
				bool flag3 = InputHandler.onTouchNDown.ContainsKey(Input.touchCount);
				if (flag3)
				{
					InputHandler.onTouchNDown[Input.touchCount]();
				}
			}
		}
		InputHandler.found = false;
		for (int i = 0; i < Input.touchCount; i++)
		{
			this.testTouch = Input.GetTouch(i);
			bool flag4 = this.testTouch.fingerId == 0;
			if (flag4)
			{
				InputHandler.touchZero = this.testTouch;
				InputHandler.found = true;
				break;
			}
		}
		bool flag5 = !InputHandler.found;
		if (!flag5)
		{
			Touch touchZero = InputHandler.touchZero;
			bool flag6 = touchZero.phase == TouchPhase.Began;
			if (flag6)
			{
				bool flag7 = InputHandler.onTouchDown != null;
				if (flag7)
				{
					InputHandler.onTouchDown();
				}
				this.lastTouchStart = this.currentTouchStart;
				this.currentTouchStart = Time.time;
				bool flag8 = this.currentTouchStart - this.lastTouchStart < this.doubleTapTime;
				if (flag8)
				{
					bool flag9 = InputHandler.onDoubleTap != null;
					if (flag9)
					{
						InputHandler.onDoubleTap();
					}
				}
				InputHandler.touchStart = InputHandler.touchZero.position;
			}
			else
			{
				bool flag10 = touchZero.phase == TouchPhase.Ended || touchZero.phase == TouchPhase.Canceled;
				if (flag10)
				{
					bool flag11 = InputHandler.onTouchUp != null;
					if (flag11)
					{
						InputHandler.onTouchUp();
					}
				}
				else
				{
					bool flag12 = touchZero.phase == TouchPhase.Moved;
					if (flag12)
					{
						bool flag13 = InputHandler.onTouchMove != null;
						if (flag13)
						{
							InputHandler.onTouchMove(InputHandler.touchStart, InputHandler.touchZero.position);
						}
						bool flag14 = InputHandler.onTouchMoveDelta != null;
						if (flag14)
						{
							InputHandler.onTouchMoveDelta(InputHandler.touchZero.deltaPosition);
						}
					}
					bool flag15 = InputHandler.onTouchPersist != null;
					if (flag15)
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

	public static void OnTouchNDown(int n, Action func)
	{
		bool flag = !InputHandler.onTouchNDown.ContainsKey(n);
		if (flag)
		{
			InputHandler.onTouchNDown.Add(n, func);
		}
		else
		{
			InputHandler.onTouchNDown[n] = (Action)Delegate.Combine(InputHandler.onTouchNDown[n], func);
		}
	}
}
