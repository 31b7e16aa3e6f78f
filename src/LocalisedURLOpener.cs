/*
 * Opens a link read from the language table, falling back to defaultUrlToOpen when the row is
 * found but empty.
 */
using UnityEngine;

public class LocalisedURLOpener : MonoBehaviour
{
	public string defaultUrlToOpen;

	private string urlToOpen;

	public int csvLineNo = 1;

	private void Start()
	{
		RefreshURL();
	}

	public void RefreshURL()
	{
		// When the row is out of range, Get returns false and sets urlToOpen to an empty string,
		// so no fallback applies.
		if (LocManager.instance.Get(csvLineNo, out urlToOpen, out var _, out var _) && string.IsNullOrEmpty(urlToOpen))
		{
			urlToOpen = defaultUrlToOpen;
		}
	}

	public void OpenURL()
	{
		Application.OpenURL(urlToOpen);
	}
}
