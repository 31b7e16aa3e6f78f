using UnityEngine;

public class Checkpoint : MonoBehaviour
{
	public void Init(int _position)
	{
		Vector3 vector = base.transform.position;
		vector.z = (float)_position;
		base.transform.position = vector;
	}
}
