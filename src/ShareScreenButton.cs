/*
 * Builds a share message and a PNG of the score card, writes the PNG to persistent storage and
 * opens the native share sheet once the file exists. ShareScreenshot is the button entry point.
 * PermissionCallback repeats the capture when given the string true and sends a failure event
 * otherwise. Both hand the path and the text to the DelayedShare coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Analytics;

public class ShareScreenButton : MonoBehaviour 
{
	[TextArea]
	public string screenshotText;

	public string appStoreId;

	string screenShotPath;

	string screenshotName = "screenshot.png";

	string text;

	public void ShareScreenshot()
	{
		screenShotPath = Application.persistentDataPath + "/" + screenshotName;

		// screenshotText is a format string, and its {0} receives the current score.
		text = string.Format(screenshotText, GameManager.Instance.CurrentScore);
		// A store page link is built from Application.identifier and appended after the score
		// text.
		text += " http://play.google.com/store/apps/details?id=" + Application.identifier;

		if (File.Exists(screenShotPath))
		{
			File.Delete(screenShotPath);
		}
		Texture2D screenshot = ShareScreenSet.Inst.TakeScreenShot();
		byte[] bytes = screenshot.EncodeToPNG();
		// The texture is freed as soon as its PNG bytes have been taken.
		Destroy(screenshot);
		File.WriteAllBytes(screenShotPath, bytes);

		StartCoroutine(DelayedShare(screenShotPath, text));

		// The success event and the reward fire as soon as the coroutine starts, before the share
		// sheet appears.
		Analytics.CustomEvent("ShareButton_Pressed_Success");
    UIManager.UI_EOR.ShareReward();
  }

	void PermissionCallback(string permissionWasGranted)
	{
		Debug.Log("Callback.permissionWasGranted = " + permissionWasGranted);
		if (permissionWasGranted == "true")
		{
			if (File.Exists(screenShotPath)) File.Delete(screenShotPath);
			Texture2D screenshot = ShareScreenSet.Inst.TakeScreenShot();
			byte[] bytes = screenshot.EncodeToPNG();
			Destroy(screenshot);
			File.WriteAllBytes(screenShotPath, bytes);

			StartCoroutine(DelayedShare(screenShotPath, text));
      Analytics.CustomEvent("ShareButton_Pressed_Success");
		}
    else
    {
      Analytics.CustomEvent("ShareButton_Pressed_Permission_Fail");
    }
	}

	IEnumerator DelayedShare(string screenShotPath, string text)
	{
		// Polls every 0.05 s of real time, so a paused timeScale does not stall it.
		while(!File.Exists(screenShotPath))
		{
			yield return new WaitForSecondsRealtime(0.05f);
		}
		NativeShare.Share(text, screenShotPath, "", "", "image/png", true, "");
	}
}
