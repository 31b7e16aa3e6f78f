/*
 * Moves a coin in two phases. First it slides toward targetPos, lifted on an arc read from curve.
 * Once within 0.1 units it follows the player's node every frame. SetTargetPos must run first, so
 * that initialDistance matches the slide.
 */
using System;
using UnityEngine;

public class CoinLogic : MonoBehaviour
{
	[Header("Animator")]
	public Animator controller;

	private bool isTracking;

	[Header("Burst Curve")]
	public AnimationCurve curve;

	private float initialDistance;

	[HideInInspector]
	public Vector3 targetPos = Vector3.zero;

	private void Update()
	{
		if (!this.isTracking)
		{
			this.GoToTargetPos();
		}
		else
		{
			this.TrackToPlayer();
		}
	}

	public void TrackToPlayer()
	{
		base.transform.position = Vector3.MoveTowards(base.transform.position, Player.Instance.GetNodePositon(), Time.deltaTime * 8f);
	}

	private void GoToTargetPos()
	{
		base.transform.position = Vector3.MoveTowards(base.transform.position, this.targetPos, Time.deltaTime * 5f);
		Vector3 groundPosition = base.transform.position;
		groundPosition.y = 0f;
		float distance = Vector3.Distance(groundPosition, this.targetPos);
		Vector3 newPosition = base.transform.position;
		// The curve input is distance covered over distance left: with initialDistance 4 and
		// distance 1 it is 3. It is NaN when both are 0, which the check below replaces with
		// ground level.
		newPosition.y = this.curve.Evaluate((this.initialDistance - distance) / distance);
		if (newPosition.y.Equals(float.NaN))
		{
			newPosition.y = 0f;
		}
		base.transform.position = newPosition;
		if (distance < 0.1f)
		{
			this.isTracking = true;
			// isTracking already switches Update to TrackToPlayer; the Invoke adds one extra step
			// after 0.2 seconds.
			base.Invoke("TrackToPlayer", 0.2f);
		}
	}

	public void SetTargetPos(Vector3 _target)
	{
		this.targetPos = _target;
		this.initialDistance = Vector3.Distance(base.transform.position, this.targetPos);
	}
}
