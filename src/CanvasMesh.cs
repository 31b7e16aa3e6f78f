/*
 * Pushes a custom mesh and material into a CanvasRenderer every frame so it draws inside the UI,
 * and clears it when disabled.
 */
using UnityEngine;

public class CanvasMesh : MonoBehaviour
{
	public CanvasRenderer canvasRenderer;

	public Material material;

	public Mesh CustomMesh;

	private void Update()
	{
		RefreshMesh();
	}

	public void RefreshMesh()
	{
		if (CustomMesh)
		{
			canvasRenderer.SetMaterial(material, null);
			canvasRenderer.SetMesh(CustomMesh);
		}
	}

	private void OnDisable()
	{
		canvasRenderer.Clear();
	}
}
