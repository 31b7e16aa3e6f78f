/*
 * Spins its transform every frame by rotateSpeed degrees per second, optionally starting from a
 * random extra rotation.
 */
using UnityEngine;

public class SpriteRotator : MonoBehaviour
{
	[SerializeField]
	private Vector3 rotateSpeed = new Vector3(0f, 0f, -360f);
	[SerializeField]
	private bool randomOffset;
	[SerializeField]
	private Space space;

	private Transform myTrans;

	private void Start()
	{
		myTrans = transform;

		if (randomOffset)
		{
			myTrans.Rotate(rotateSpeed * Random.Range(0f, 360f));
		}
	}

	private void Update()
	{
		// Scaling by deltaTime keeps the speed independent of frame rate. The default of -360 on z
		// gives one full turn per second.
		myTrans.Rotate(rotateSpeed * Time.deltaTime, space);
	}

}
