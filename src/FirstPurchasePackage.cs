/*
 * Runs the time-limited first purchase offer. When a round ends after the configured number of
 * games, it opens the offer popup and saves an end time that is fppTimer seconds after the
 * validated real time. The object's active state follows ShouldBeEnabled, and while active it
 * counts down to that end time and hides itself once the time has passed. Remote settings can
 * change the duration and the games threshold.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FirstPurchasePackage : MonoBehaviour
{
	
	/// <summary>
	/// The first instance to wake is kept; later ones do not replace it.
	/// </summary>
	public static FirstPurchasePackage instance = null;

	[Header("Text Hookup")]
	[SerializeField]
	private Text timerText;

	[Header("Games Until Popup") ]
	[SerializeField]
	private int fppGamesUntilReady;


	DateTime expirationTime;

	public TimeSpan remainingTimeUntilExpiration;

	/// <summary>
	/// 172800 seconds unless the remote settings replace it.
	/// </summary>
	float fppTimer = 48 * 60 * 60; // 48 Hours

	/// <summary>
	/// The text is refreshed only when the seconds part of the remaining time changes, so it
	/// updates once per second. The starting value of -1 makes the first frame write it.
	/// </summary>
	int lastSecond = -1;

	private void Awake()
	{
		if( instance == null )
		{
			instance = this;
		}

		RemoteSettingsHandler.UpdateRemoteVariables += UpdateRemoteVariables;

		// This can deactivate the object at once, so Update runs only while the offer is valid.
		RefreshButtonState();
	}

	private void Update()
	{
		// Relies on expirationTime, which ShouldBeEnabled sets as a side effect.
		remainingTimeUntilExpiration = expirationTime - TimeValidator.Instance.GetRealTime();

		if( remainingTimeUntilExpiration.Seconds != lastSecond)
		{
			lastSecond = remainingTimeUntilExpiration.Seconds;
			timerText.text = Extensions.FormatSecondToTimer( (float)remainingTimeUntilExpiration.TotalSeconds, string.Empty );
		}

		if( remainingTimeUntilExpiration.TotalSeconds < 0)
		{
			gameObject.SetActive(false);
		}
	}

	private void UpdateRemoteVariables()
	{
		fppTimer = RemoteSettingsHandler.GetFloat(RemoteSettingsHandler.FPPDuration, 48 * 60 * 60);
		fppGamesUntilReady = RemoteSettingsHandler.GetInt(RemoteSettingsHandler.FPPLevel, fppGamesUntilReady); 
	}


	/// <summary>
	/// Returns false once the offer has been bought or when no end time is saved. Otherwise it
	/// parses the saved end time, keeps it for Update, and returns true only if that time is still
	/// in the future.
	/// </summary>
	public bool ShouldBeEnabled()
	{
		if ( PlayerPrefs.HasKey( "FppPurchased" ) )
		{
			return false;
		}

		if( PlayerPrefs.HasKey("FPPEndTime"))
		{
			expirationTime = DateTime.Parse(SaveData.GetFPPEndTime());

			if ( (expirationTime - TimeValidator.Instance.GetRealTime()).TotalSeconds > 0)
			{
				return true;
			}
		}

		return false;
	}

	public void RoundEnd()
	{
		int gamesPlayed = SaveData.GetGamesPlayed();

		// The check is for an exact match, so the offer opens only on the round where the game
		// count equals the threshold.
		if( gamesPlayed == fppGamesUntilReady )
		{
			ShowFPP();
		}

		TimeValidator.Instance.TimeBasedAction(RefreshButtonState, false);
	}

	private void ShowFPP()
	{
		// Going through TimeBasedAction means the end time is computed only once time validation
		// allows it, or later when a queued call runs.
		TimeValidator.Instance.TimeBasedAction( InitFPP, true );
	}

	private void InitFPP()
	{
		OpenFPP();

		SaveData.SetFPPEndTime( TimeValidator.Instance.GetRealTime().AddSeconds( fppTimer ).ToString() );

		TimeValidator.Instance.TimeBasedAction(RefreshButtonState, false);
	}

	public void OpenFPP()
	{
		if( SaveData.IsFPPPurchased() ) return;

		PopupMessageBase.PopupInfo popupInfo = new PopupMessageBase.PopupInfo (LocIDs.None, null, LocIDs.None, LocIDs.None, PopupWindowContainer.PopupIDs.FPP);

		AudioController.Play( "UI_FPP" );

		PopupWindowUI.instance.PopupOrQueue(popupInfo);
	}

	public void RefreshButtonState()
	{
		gameObject.SetActive(ShouldBeEnabled());
	}

	public void PurchaseIAP()
	{
		string iapToPurchase = "ghostpop_fpp";


		PanelManager.Instance.EnableScreen( PanelID.Loading );

		// Both callbacks close the loading screen that was opened above.
		IAPManager.BuyProduct( iapToPurchase, PurchaseIAPSuccess, PurchaseIAPFailed );
	}

	void PurchaseIAPSuccess( string _messgae )
	{
		PanelManager.Instance.DisableScreen( PanelID.Loading );

		Debug.Log("Purchase Successful");
	}

	void PurchaseIAPFailed( string _messgae )
	{
		PanelManager.Instance.DisableScreen( PanelID.Loading );


		PopupMessageBase.PopupInfo popupInfo = new PopupMessageBase.PopupInfo( LocIDs.Purcahse_Failed, null, LocIDs.Purcahse_Failed, LocIDs.Confirm_Ok );

		PopupWindowUI.instance.PopupOrQueue( popupInfo );

		Debug.Log( "IAP Purchase Failed: " + _messgae );
	}
}
