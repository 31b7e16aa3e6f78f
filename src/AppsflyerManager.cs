/*
 * Reports game and purchase milestones to AppsFlyer from one persistent scene component. Start
 * claims a static singleton slot, initializes the SDK and subscribes two milestone handlers to
 * GameManager's game-over event, which OnDestroy removes again. Progress counters and one-time
 * flags live in PlayerPrefs, so each milestone event fires once across sessions rather than once
 * per run. Ad callbacks are filtered by the ad type set earlier through SetAdType.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;


public class AppsflyerManager : MonoBehaviour
{
    public enum AdType
    {
        Incentivized,
        Intersitial
    }

    public static AppsflyerManager instance;

    const string googlePlayKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

    AdType adType;

    // Start is called before the first frame update
    void Start()
    {
        // A second instance removes only this component and returns before SDK setup and event
        // subscription, so handlers are never registered twice.
        if (!instance)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
            return;
        }

        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setIsDebug(false);
        AppsFlyer.setAppID("YOUR_APPSFLYER_APP_ID");
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");

        GameManager.GameOverEvent += MetreMilstones;
        GameManager.GameOverEvent += DeathMilstones;
    }

    void OnDestroy()
    {
        GameManager.GameOverEvent -= MetreMilstones;
        GameManager.GameOverEvent -= DeathMilstones;
    }

    public void ValidateRecipt(PurchaseEventArgs args, string currencyCode, string costWithoutCurrency)
    {
        string product = args.purchasedProduct.definition.id;

        // The receipt is nested JSON: the outer object holds Store and Payload, and Payload is a
        // JSON string carrying the purchase data and its signature.
        var receiptWrapper = (Dictionary<string, object>)MiniJson.JsonDecode(args.purchasedProduct.receipt);
        if (receiptWrapper != null)
        {
            string store = (string)receiptWrapper["Store"];
            string payload = (string)receiptWrapper["Payload"];
            var payloadWrapper = (Dictionary<string, object>)MiniJson.JsonDecode(payload);
            string json = (string)payloadWrapper["json"];
            string signature = (string)payloadWrapper["signature"];

            // Validation is sent only when both the purchase data and the signature are non-empty.
            if(json != string.Empty && signature != string.Empty)
            {
            //Sending the receipt to AF DB for validation
                AppsFlyer.validateReceipt(googlePlayKey, json, signature, costWithoutCurrency, currencyCode, null);
                //Creating a cross-platform validation listener
                AppsFlyer.createValidateInAppListener("AppsFlyerTrackerCallbacks", "onInAppBillingSuccess",
                    "onInAppBillingFailure");  
            }

        }
        else
        {
            UnityEngine.Debug.LogError("Could not validate purchase, '" + args.purchasedProduct.receipt + "' gave null JSON");
        }
    }

    public void AdListener(string network, string callback)
    {
        // Revenue is attributed only for these networks, and only for the callback that matches
        // the current ad type: completion for rewarded ads, dismissal for interstitials.
        if (network == "adcolony" || network == "applovin" || network == "admob" || network == "vungle" || network == "unityads" || network == "facebook" || network == "chartboost" || network == "iron_source")
        {
            if (callback == "incentivized_result_complete" && adType == AdType.Incentivized)
            {
                AppsFlyer.trackRichEvent("af_adrevenue_" + network, new Dictionary<string, string>());
            }

            if (callback == "dismiss" && adType == AdType.Intersitial)
            {
                AppsFlyer.trackRichEvent("af_adrevenue_" + network, new Dictionary<string, string>());
            }

        }

        // Clicks and rewarded completions are counted for any network, whatever the ad type.
        if (callback == "click")
        {
            AppsFlyer.trackRichEvent("ad_clicked_" + network, new Dictionary<string, string>());
        }

        if(callback == "incentivized_result_complete")
        {
            AddWatchedAd();
        }
    }

    public void MetreMilstones()
    {

        // GetInt returns 0 when the key is missing, so the first score of 1000 or more sets the
        // flag and the event is not sent again.
        int milestoneHit = PlayerPrefs.GetInt("af_hitMetreMilstone");

        int currentMetre = GameManager.Instance.CurrentScore;

        if (currentMetre >= 1000 && milestoneHit == 0)
        {
            AppsFlyer.trackRichEvent("milestone_score_" + 1000, new Dictionary<string, string>());
            PlayerPrefs.SetInt("af_hitMetreMilstone", 1);
        }
    }

    void CheckForRepeatPurchase()
    {
        int repeatPurchase = PlayerPrefs.GetInt("af_repeatPurchase");

        // The stored count rises 0, 1, 2, 3, 4 and then stops changing. The event fires once, on
        // the step from 1 to 2.
        if(repeatPurchase > 3)
        {
            return;
        }

        PlayerPrefs.SetInt("af_repeatPurchase", repeatPurchase + 1);

        if(repeatPurchase + 1 == 2)
        {
            AppsFlyer.trackRichEvent("repeat_purchase", new Dictionary<string, string>());
        }
    }

    public void DeathMilstones()
    {


        int deaths = PlayerPrefs.GetInt("af_dies");

        // The counter stops at 52: a stored 51 becomes 52, and 52 returns early. Events fire on
        // the first death and the fiftieth.
        if (deaths > 50 + 1)
        {
            return;
        }

        deaths += 1;

        PlayerPrefs.SetInt("af_dies", deaths);

        switch(deaths)
        {
            case 1:
                DieEvent(deaths);
                break;

            case 50:
                DieEvent(deaths);
                break;
        }
    }

    void DieEvent(int deaths)
    {
        AppsFlyer.trackRichEvent("milestone_death_" + deaths, new Dictionary<string, string>());
    }

    void AddWatchedAd()
    {
        int adsWatched = PlayerPrefs.GetInt("AdsWatched");

        PlayerPrefs.SetInt("AdsWatched", adsWatched + 1);

        // Only the exact value 20 fires, so the event is sent once while the counter keeps
        // growing.
        if(PlayerPrefs.GetInt("AdsWatched") == 20)
        {
            AppsFlyer.trackRichEvent("watched_20", new Dictionary<string, string>());
        }
    }

    /// <summary>
    /// ContextMenu lets this be run from the component's Inspector menu in the editor, so the death
    /// milestones can fire again.
    /// </summary>
    [ContextMenu("Reset Death Milstones")]
    void ResetDeathMilestone()
    {
        PlayerPrefs.SetInt("af_dies", 0);
    }

    /// <summary>
    /// Must be called before an ad's callbacks arrive, since AdListener reads the stored type to
    /// choose which callback counts as revenue.
    /// </summary>
    public void SetAdType(AdType type)
    {
        adType = type;
    }
}
