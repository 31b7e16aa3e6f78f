/*
 * Connects a store button to an in-app product. On enable it fills in the product's price and
 * quantity where those text fields are assigned. For a subscription it puts the price into the
 * localised terms and button text in place of "(X)". Pressing the button shows the loading screen
 * until either purchase callback closes it and turns the 3D camera back on; a failure also shows a
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class IAPPurchaseButton : MonoBehaviour {

	[Header("Text Hookup")]
	[SerializeField]
	private UnityEngine.UI.Text costText;

	[SerializeField]
	private UnityEngine.UI.Text quantityText;

	[Header("Product ID")]
	public string IAP_ID;

	[Header("Subscription")]
	[SerializeField]
	private bool isSubscription = false;
	[SerializeField]
	private Text terms;


	void OnEnable()
	{
		if(costText != null)
		{
			costText.text = IAPManager.GetCostText(IAP_ID);
		}

		if(quantityText != null)
		{
			quantityText.text = (IAPManager.GetProductQuantity(IAP_ID)).ToString();
		}

		if(isSubscription)
		{
			string summarTerms = LocManager.instance.Get(LocIDs.Sub_Summary);
			summarTerms = summarTerms.Replace( "(X)", IAPManager.GetCostText(IAP_ID) );
			terms.text = summarTerms;


			string buttonText = LocManager.instance.Get(LocIDs.Sub_Button);
			buttonText = buttonText.Replace( "(X)", IAPManager.GetCostText(IAP_ID) );
			// For subscriptions this overwrites the price written earlier in OnEnable.
			costText.text = buttonText;
		}
	}

	

	public virtual void PurchaseIAP()
	{
		PanelManager.Instance.EnableScreen( PanelID.Loading );

		IAPManager.BuyProduct( IAP_ID, PurchaseSuccesful, PurchaseFailed );
	}

	private void PurchaseSuccesful(string _result)
	{
		PanelManager.Instance.DisableScreen( PanelID.Loading );

		UIManager.Instance.Toggle3DCamera(true);
	}

	private void PurchaseFailed(string _result)
	{
		PanelManager.Instance.DisableScreen( PanelID.Loading );

		UIManager.Instance.Toggle3DCamera(true);

		PopupMessageBase.PopupInfo popupInfo = new PopupMessageBase.PopupInfo( LocIDs.Purcahse_Failed, null, LocIDs.Purcahse_Failed, LocIDs.Confirm_Ok );

		PopupWindowUI.instance.PopupOrQueue( popupInfo );

		Debug.Log("IAP Purchase Failed: " + _result);
	}
}
