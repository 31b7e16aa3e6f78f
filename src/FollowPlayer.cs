/*
 * Keeps this object at a fixed offset from the player's node position, set in LateUpdate after the
 * frame's Update calls.
 */
using UnityEngine;

public class FollowPlayer : MonoBehaviour 
{
	public Vector3 followOffset;

	void LateUpdate()
	{
		this.transform.position = Player.Instance.GetNodePositon() + followOffset;
	}
}
