using UnityEngine;

public class DisplayOfflineCoinsButton : MonoBehaviour {
	public DisplayOfflineCoinsButton () {
	
	}
	
	public void DisplayOfflineCoins()
	{
		GameManager.Instance.UpdateOfflineCoins();
	}
}
