/*
 * Turns horizontal mouse or touch drags into whole rotation steps for the player. Each frame it
 * measures the drag since the last step, divides it by a pixels-per-step value from
 * CalculateSensitivty, and sends a rounded step count to Player.RotateConstant whenever that count
 * changes. Drags farther than 200 pixels from the touch-down point use the second, faster tier.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CustomSlider : MonoBehaviour
{
	[Header("Controller Sensitivity")]
	[Range(1, 5)]
	public float controllerSensitivity = 2.25f;

	[Range(1, 5)]
	public float secondTeirSensitivity = 3.0f;

	public float lowEndMultiplier = 1;

	/// <summary>
	/// Screen width in pixels against which the device width is compared to scale sensitivity.
	/// </summary>
	private float referenceScreen = 1080;

	private Vector3 oldPos;
	private Vector3 touchDownPos;

	private int oldDiff;

	private float actualSensitivity;

	public static Action OnTouchDown;
	public static Action OnTouchRelease;

	private float previousSensitivity;

	private void Awake()
	{
		CalulateLowEndSensitivity();
	}

	private void OnEnable()
	{
		CalculateSensitivty(controllerSensitivity);
	}

	private void Update()
	{
		if( Input.GetMouseButtonDown( 0 ) )
		{
			touchDownPos = Input.mousePosition;
			oldPos = Input.mousePosition;

			if( !Extensions.IsPointerOverUI() )
			{
				OnTouchDown();
			}
		}
		if ( Input.GetMouseButton( 0 ) )
		{
			float newDiff = Input.mousePosition.x - oldPos.x;

			if ( Mathf.Abs( Input.mousePosition.x - ( touchDownPos.x) ) < 200 )
			{
				CalculateSensitivty( controllerSensitivity );
			}
			else
			{
				CalculateSensitivty( secondTeirSensitivity );
			}

			// Example: a 3.8-pixel drag at 1.9 pixels per step becomes 2 steps.
			newDiff /= actualSensitivity;

			int intNewDiff = Mathf.RoundToInt( newDiff );

			if ( intNewDiff != oldDiff )
			{
				UpdateMouseValue( intNewDiff );

				oldDiff = intNewDiff;

				// The reference point moves only when a new step count is sent, so slow drags
				// build up until they round to a different value.
				oldPos = Input.mousePosition;
				
			}
		}

		if( Input.GetMouseButtonUp(0) )
		{
			OnTouchRelease();
		}
	}

	private void CalculateSensitivty(float _tierSensitivity)
	{
		// The cached tier makes this recompute only when the tier changes, so later changes to
		// lowEndMultiplier or the remote multiplier take effect only on the next tier switch.
		if ( previousSensitivity == _tierSensitivity )
		{
			return;
		}

		// Tier values are kept within 1 to 5 by the Range attribute, so the divisor stays between
		// 0.1 and 4.1. Example: tier 2.25 on a 720-pixel-wide screen with a remote multiplier of 1
		// gives 2.85 / 1.5 = 1.9 pixels per step.
		actualSensitivity = 5.1f - _tierSensitivity;

		actualSensitivity = actualSensitivity / lowEndMultiplier;

		actualSensitivity = actualSensitivity / DesignManager.remoteSensitivityMultiplier;

		previousSensitivity = _tierSensitivity;
	}


	private void UpdateMouseValue( int _diff )
	{
		Player.Instance.RotateConstant (_diff);
	}

	private void CalulateLowEndSensitivity()
	{
		// For example, a 720-pixel-wide screen gives 1.5 and a 2160-pixel-wide screen gives 0.5.
		float difference = referenceScreen / Screen.width;

		lowEndMultiplier = difference;
	}
}
