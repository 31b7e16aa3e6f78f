/*
 * Forwards ShowHeyZap to the AdManager singleton's mediation test suite.
 */
using UnityEngine;

public class AdManagerNotifier : MonoBehaviour

{
	public void ShowHeyZap()
	{
		AdManager.instance.ShowHeyzap();
	}
}
