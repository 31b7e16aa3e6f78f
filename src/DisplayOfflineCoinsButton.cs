/*
 * Gives a UI button a method that asks GameManager to update the offline coins.
 */
using UnityEngine;

public class DisplayOfflineCoinsButton : MonoBehaviour {
	public void DisplayOfflineCoins()
	{
		GameManager.Instance.UpdateOfflineCoins();
	}
}
