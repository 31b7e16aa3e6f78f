using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System.Collections.Generic;

public class UAManager : MonoBehaviour
{
    public static UAManager instance;

    //IAP Certification Library
    private const string gpgPublicKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
    private const string tenjinID = "YOUR_TENJIN_API_KEY";

    private void Awake()
    {
        if (!instance)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }

        //attempting to fix an issue with tenjin not resuming it's connection when app resumes
        BaseTenjin tenjin = Tenjin.getInstance(tenjinID);
        tenjin.Connect();

        string soomlaTraceBackKey = "YOUR_SOOMLA_TRACEBACK_KEY";
        Soomla.Traceback.SoomlaTraceback.InitializeWithAutoUserId(soomlaTraceBackKey);
    }

    //checks for Normal purchase and certifies the reciept
    //recorded in a save, as certification is allowed to drop out
    //occasionally.
    public static void ValidateRecipt(Product _product)
    {
        string priceString = _product.metadata.localizedPriceString;
        string currency = _product.metadata.isoCurrencyCode;
        string product_id = _product.definition.id;

        Dictionary<string, object> dict = (Dictionary<string, object>)MiniJson.JsonDecode(_product.receipt);

        if (dict == null)
        {
            Debug.LogError("Could not validate purchase, '" + _product.receipt + "' gave null JSON");
            return;
        }

        var storeName = (string)dict["Store"];
        var payload = (string)dict["Payload"];

        double priceDouble = 0;
        double.TryParse(priceString, out priceDouble);

        Dictionary<string, object> payload_dict = (Dictionary<string, object>)MiniJson.JsonDecode(payload);

        string json = (string)payload_dict["json"];
        string signature = (string)payload_dict["signature"];

        if (PlayerPrefs.GetInt(payload) != 1 /* Unique check - Tenjin*/)
        {
            BaseTenjin instance = Tenjin.getInstance(tenjinID);

            instance.Transaction(product_id, currency, 1, priceDouble, null, json, signature);
        }

        PlayerPrefs.SetInt(payload, 1);
        PlayerPrefs.Save();
    }

    //a count of the amount of times the player has purchased 
    //but the have a sub active. Currently this doesn't cause
    //a event to occur, however one can still be added.
    private void CheckForRepeatPurchase()
    {
        int value = PlayerPrefs.GetInt("af_repeatPurchase");

        if (value > 3)
        {
            return;
        }

        PlayerPrefs.SetInt("af_repeatPurchase", value + 1);

        if ((value + 1) == 2)
        {
            Dictionary<string, string> purchaseEvent = new Dictionary<string, string>();
        }
    }

    public static void DeathMilstones()
    {
        int value = PlayerPrefs.GetInt("af_dies");

        if (value > 51)
        {
            return;
        }

        // increment death counter
        int newValue = value + 1;
        PlayerPrefs.SetInt("af_dies", newValue);

        BaseTenjin instance = Tenjin.getInstance(tenjinID);

        // send milestone
        switch (newValue)
        {
            case 10:
                instance.SendEvent("Death_10");
                break;
            
            case 50:
                instance.SendEvent("Death_50");
                break;
        }
    }

    #region Subscription Management
    //saves a subscription product
    //so that it can be assessed 
    //later for analytics
    public static void SaveSubscriptionProduct(Product _product)
    {
        Dictionary<string, object> dict = (Dictionary<string, object>)MiniJson.JsonDecode(_product.receipt);

        if (dict == null)
        {
            return;
        }

        string priceString = _product.metadata.localizedPriceString;
        string currency = _product.metadata.isoCurrencyCode;
        string product_id = _product.definition.id;

        var payload = (string)dict["Payload"];

        double priceDouble = 0;
        double.TryParse(priceString, out priceDouble);

        //Save progress of subscription
        SaveData.SetSubscriptionString("Sub_CostWithoutCurrency" + product_id, priceString);
        SaveData.SetSubscriptionString("Sub_CurrencyCode" + product_id, currency);
        SaveData.SetSubscriptionString("Sub_ProductID" + product_id, product_id);
        SaveData.SetSubscriptionString("Sub_Payload" + product_id, payload);
        SaveData.SetSubscriptionString("Sub_TransactionID" + product_id, _product.transactionID);

        // Extract payload for certification
        Dictionary<string, object> payload_dict = (Dictionary<string, object>)MiniJson.JsonDecode(payload);

        string json = (string)payload_dict["json"];
        string signature = (string)payload_dict["signature"];

        SaveData.SetSubscriptionString("Sub_Json" + product_id, json);
        SaveData.SetSubscriptionString("Sub_Signature" + product_id, signature);
    }


    //Sends a purchase transaction 
    //when checking or the player is buying a subscription
    public static void SendSubscriptionEvent(string _productId)
    {
        if (SaveData.CheckForSubscriptionStrings((_productId)))
        {
            //Extract Saved Data for Subscription
            string priceString = SaveData.GetSubscriptionString("Sub_CostWithoutCurrency" + _productId, string.Empty);
            string currency = SaveData.GetSubscriptionString("Sub_CurrencyCode" + _productId, string.Empty);
            string product_id = SaveData.GetSubscriptionString("Sub_ProductID" + _productId, string.Empty);
            string payload = SaveData.GetSubscriptionString("Sub_Payload" + _productId, string.Empty);
            string transactionID = SaveData.GetSubscriptionString("Sub_TransactionID" + _productId, string.Empty);
            double priceDouble = 0;
            double.TryParse(priceString, out priceDouble);

            string json = SaveData.GetSubscriptionString("Sub_Json" + _productId, string.Empty);
            string signature = SaveData.GetSubscriptionString("Sub_Signature" + _productId, string.Empty);

            BaseTenjin instance = Tenjin.getInstance(tenjinID);

            instance.Transaction(product_id, currency, 1, priceDouble, null, json, signature);
        }
    }
    #endregion

    //attempting to fix an issue with 
    //tenjin not resuming it's connection when app resumes
    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus) //app is resumed
        {
            BaseTenjin instance = Tenjin.getInstance(tenjinID);
            instance.Connect();
        }
    }
}
