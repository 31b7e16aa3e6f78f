/*
 * Hides this object whenever it is enabled, unless the remote "Halloween" flag is true; the flag
 * is treated as false by default.
 */
using UnityEngine;

public class HalloweenItem : MonoBehaviour
{
	private void OnEnable()
	{
		if ( RemoteSettingsHandler.GetBool("Halloween", false) == false )
		{
			gameObject.SetActive(false);
		}
	}
}
