/*
 * Opens the store page for the current platform: the iOS URL on iPhone players and the Android URL
 * on every other platform.
 */
using UnityEngine;

public class OpenPlatformSpecificURL : MonoBehaviour {
	[SerializeField]
	private string urlIOS;
	[SerializeField]
	private string urlAndroid;
	[SerializeField]
	private string urlAmazon;
	
	public void OpenURL()
	{
		if ( Application.platform == RuntimePlatform.IPhonePlayer )
		{
			Application.OpenURL(urlIOS);
		}
		else
		{
			Application.OpenURL(urlAndroid);
		}
	}
}
