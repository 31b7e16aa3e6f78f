/*
 * Moves the checkpoint to the given z, keeping x and y.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
	public void Init(int _position)
	{
		Vector3 position = base.transform.position;
		position.z = _position;
		base.transform.position = position;
	}
}
