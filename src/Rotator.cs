/*
 * Spins the object about vector at speed per second in the chosen space; randomOffset first turns
 * it by a random whole-number multiple from 0 to 359.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
	[SerializeField]
	private float speed;

	[SerializeField]
	private Vector3 vector;

	[SerializeField]
	private bool randomOffset;

	private Transform myTrans;

	private Vector3 newEulerAngle;

	[SerializeField]
	private Space space;

	private void Start()
	{
		myTrans = base.transform;
		if (randomOffset)
		{
			// Random.Range with integers excludes 360, and this Rotate call uses local space
			// whatever space is set to.
			myTrans.Rotate(vector * Random.Range(0, 360));
		}
	}

	private void Update()
	{
		myTrans.Rotate(vector * speed * Time.deltaTime, space);
	}
}
