/*
 * Finds the camera tagged UICamera once and caches it in a static field shared by every caller.
 */
using UnityEngine;

public static class CameraExtension
{
	public static Camera uiCamera;

	/// <summary>
	/// The camera it extends is not used; when no tagged camera exists it warns on each call and
	/// returns Camera.main.
	/// </summary>
	public static Camera GetUICamera(this Camera camera)
	{
		if (uiCamera != null)
		{
			return uiCamera;
		}
		GameObject taggedObject = GameObject.FindWithTag("UICamera");
		if (taggedObject != null)
		{
			uiCamera = taggedObject.GetComponent<Camera>();
			if (uiCamera != null)
			{
				return uiCamera;
			}
		}
		Debug.LogWarning("Camera tagged 'UICamera' does not exist, tag UI Camera correctly. Returning Main Camera instead.");
		return Camera.main;
	}
}
