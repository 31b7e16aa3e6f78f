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
		Vector3 position = base.transform.position;
		position.y = 0f;
		float num = Vector3.Distance(position, this.targetPos);
		Vector3 position2 = base.transform.position;
		position2.y = this.curve.Evaluate((this.initialDistance - num) / num);
		if (position2.y.Equals(float.NaN))
		{
			position2.y = 0f;
		}
		base.transform.position = position2;
		if (num < 0.1f)
		{
			this.isTracking = true;
			base.Invoke("TrackToPlayer", 0.2f);
		}
	}

	public void SetTargetPos(Vector3 _target)
	{
		this.targetPos = _target;
		this.initialDistance = Vector3.Distance(base.transform.position, this.targetPos);
	}
}
