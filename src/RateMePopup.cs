/*
 * Controls the rate-me popup. Each time it is enabled it returns to the "enjoying" panel, and it
 * hides the later button once the player has already chosen "later". The other public methods save
 * the player's choice or send the chosen feedback reason to analytics.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;



public class RateMePopup : MonoBehaviour
{
	[Header( "GameObjects" )]
	[SerializeField]
	private GameObject enjoyingPanel;

	[SerializeField]
	private GameObject rateUsPanel;

	[SerializeField]
	private GameObject dislikePanel;

	[Header( "Later Button" )]
	[SerializeField]
	private GameObject laterButton;

	private void OnEnable()
	{
		ResetPopup();

		if( SaveData.RateMeLater() )
		{
			laterButton.SetActive( false );
		}
	}

	private void ResetPopup()
	{
		enjoyingPanel.SetActive( true );
		rateUsPanel.SetActive( false );
		dislikePanel.SetActive( false );
	}

	enum RatingType
	{
		Not_Fun,
		Too_Many_Ads,
		Too_Hard,
	}

	public void SendFeedback( int _index )
	{
		// Button indices map to 0 Not_Fun, 1 Too_Many_Ads and 2 Too_Hard. Any other index is sent
		// as its number, for example "5".
		RatingType ratingType = ( RatingType )_index;

		var payload = new Dictionary<string, object>
		{
			{ "Feedback:", ratingType.ToString() },
		};

		AnalyticsManager.PayloadCustomEvent("Feedback Given", payload);

		PopupWindowUI.instance.Hide();
	}

	public void RateMeSeen()
	{
		SaveData.SetRateMeSeen();
	}

	public void RateMeLater()
	{
		SaveData.SetRateMeLater();
	}
}
