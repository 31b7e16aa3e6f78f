/*
 * Feeds a LineRenderer the world positions of the descendants of pointContainer, moved by offset,
 * and can close the line back to the first point.
 */
using UnityEngine;

public class StraightLine : MonoBehaviour
{
	public Transform pointContainer;

	public bool autoUpdate;

	public bool loop;

	public Vector3 offset;

	private LineRenderer lineRenderer;

	private Vector3[] points;

	private void OnEnable()
	{
		UpdatePosition();
	}

	private void Update()
	{
		if (autoUpdate)
		{
			UpdatePosition();
		}
	}

	public void UpdatePosition()
	{
		if (!pointContainer)
		{
			pointContainer = base.transform;
		}
		if (!lineRenderer)
		{
			lineRenderer = GetComponent<LineRenderer>();
		}
		// The result also includes pointContainer itself at index 0, which is skipped, so a
		// container with three active children gives three points, or four with loop; one with
		// none leaves the line as it is.
		Transform[] componentsInChildren = pointContainer.GetComponentsInChildren<Transform>();
		if (componentsInChildren.Length <= 1)
		{
			return;
		}
		points = new Vector3[componentsInChildren.Length - 1 + (loop ? 1 : 0)];
		lineRenderer.positionCount = points.Length;
		for (int i = componentsInChildren.Length - 1; i > 0; i--)
		{
			points[i - 1] = componentsInChildren[i].position;
			points[i - 1] += offset;
		}
		if (loop)
		{
			// Repeats the first child's position as the last point, which is what closes the loop.
			points[points.Length - 1] = componentsInChildren[1].position;
			points[points.Length - 1] += offset;
		}
		lineRenderer.SetPositions(points);
	}
}
