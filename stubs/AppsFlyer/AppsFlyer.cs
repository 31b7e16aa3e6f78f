// Stand-in for the AppsFlyer attribution SDK (the global AppsFlyer class of its Unity plugin):
// keeps the keys it is given and records and logs every event and receipt it is sent. Nothing
// leaves the device, and no validation result is sent back.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    public sealed class Receipt
    {
        public string publicKey, purchaseData, signature, price, currency;
        public Dictionary<string, string> additionalParameters;
    }

    public static string DevKey { get; private set; }
    public static string AppId { get; private set; }
    public static bool IsDebug { get; private set; }
    public static bool IsInitialized { get; private set; }
    /// <summary>The GameObject the SDK would send its callbacks to.</summary>
    public static string CallbackObject { get; private set; }
    /// <summary>Every rich event, in order, with its values.</summary>
    public static readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();
    /// <summary>Every receipt sent for validation.</summary>
    public static readonly List<Receipt> Receipts = new List<Receipt>();
    /// <summary>The object and methods of the last validation listener: object, success, failure.</summary>
    public static string[] ValidateInAppListener { get; private set; }

    public static void setAppsFlyerKey(string key) { DevKey = key; Debug.Log("AppsFlyer: dev key " + key); }
    public static void setAppID(string appleAppId) { AppId = appleAppId; Debug.Log("AppsFlyer: app id " + appleAppId); }
    public static void setIsDebug(bool shouldEnable) { IsDebug = shouldEnable; }

    public static void init(string devKey) { init(devKey, null); }
    public static void init(string devKey, string callbackObject)
    {
        DevKey = devKey;
        CallbackObject = callbackObject;
        IsInitialized = true;
        Debug.Log("AppsFlyer: init (" + devKey + ")");
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        var values = eventValues == null ? new Dictionary<string, string>() : new Dictionary<string, string>(eventValues);
        Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, values));
        Debug.Log("AppsFlyer: event " + eventName + (values.Count == 0 ? "" : " " + string.Join(", ", values.Select(p => p.Key + "=" + p.Value))));
    }

    public static void validateReceipt(string publicKey, string purchaseData, string signature, string price, string currency, Dictionary<string, string> additionalParameters)
    {
        Receipts.Add(new Receipt
        {
            publicKey = publicKey, purchaseData = purchaseData, signature = signature, price = price, currency = currency,
            additionalParameters = additionalParameters == null ? null : new Dictionary<string, string>(additionalParameters)
        });
        Debug.Log("AppsFlyer: receipt sent for validation (" + price + " " + currency + ")");
    }

    public static void createValidateInAppListener(string aObject, string callbackMethod, string callbackFailedMethod)
    {
        ValidateInAppListener = new[] { aObject, callbackMethod, callbackFailedMethod };
    }
}
