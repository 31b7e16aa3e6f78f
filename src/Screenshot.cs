/*
 * Saves a PNG of the game view, named from the local time to the second, when the press key goes
 * down while any hold key is held.
 */
using System;
using System.IO;
using UnityEngine;

public class Screenshot : MonoBehaviour
{
	[SerializeField]
	private KeyCode[] keyToHold = new KeyCode[2]
	{
		KeyCode.LeftShift,
		KeyCode.RightShift
	};

	[SerializeField]
	private KeyCode keyToPress = KeyCode.S;

	[Range(1f, 16f)]
	[SerializeField]
	private int sizeMultiplier = 1;

	private void OnEnable()
	{
		// A keyboard tool: it runs in the editor only.
		base.enabled = Application.isEditor;
	}

	private void Update()
	{
		if (!Input.GetKeyDown(keyToPress))
		{
			return;
		}
		// With an empty hold list, the press key alone triggers a capture.
		if (keyToHold.Length == 0)
		{
			CaptureScreenshot();
			return;
		}
		for (int i = 0; i < keyToHold.Length; i++)
		{
			if (Input.GetKey(keyToHold[i]))
			{
				CaptureScreenshot();
			}
		}
	}

	public void CaptureScreenshot()
	{
		string path = "Screenshot_";
		path += DateTime.Now.ToString("yyyyMMdd_HHmmss");
		path += ".png";
		if (!Application.isEditor)
		{
			path = Path.Combine(Application.persistentDataPath, path);
		}
		Debug.Log("Screenshot saving to: " + path);
		// The multiplier scales the resolution, so a 1920×1080 view with a multiplier of 2 is
		// written at 3840×2160.
		ScreenCapture.CaptureScreenshot(path, sizeMultiplier);
	}
}
