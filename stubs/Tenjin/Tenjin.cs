// Stand-in for the Tenjin attribution SDK: Tenjin.getInstance(apiKey) gives one BaseTenjin per
// key, which logs its connects and records and logs its events and purchase transactions.
// Nothing leaves the device.
using System.Collections.Generic;
using UnityEngine;

public static class Tenjin
{
    static readonly Dictionary<string, BaseTenjin> instances = new Dictionary<string, BaseTenjin>();

    /// <summary>The instances made so far, by API key.</summary>
    public static IReadOnlyDictionary<string, BaseTenjin> Instances { get { return instances; } }

    public static BaseTenjin getInstance(string apiKey)
    {
        apiKey = apiKey ?? "";
        BaseTenjin instance;
        if (!instances.TryGetValue(apiKey, out instance))
        {
            instance = new StandInTenjin(apiKey);
            instances[apiKey] = instance;
        }
        return instance;
    }

    sealed class StandInTenjin : BaseTenjin
    {
        public StandInTenjin(string apiKey) : base(apiKey) { }
    }
}

public abstract class BaseTenjin
{
    public sealed class TransactionRecord
    {
        public string productId, currencyCode, transactionId, receipt, signature;
        public int quantity;
        public double unitPrice;
    }

    readonly List<string> events = new List<string>();
    readonly List<TransactionRecord> transactions = new List<TransactionRecord>();

    protected BaseTenjin(string apiKey) { this.apiKey = apiKey; }

    public string apiKey { get; private set; }
    /// <summary>Every event, in order ("name" or "name=value").</summary>
    public IReadOnlyList<string> Events { get { return events; } }

    public virtual void Connect()
    {
        Debug.Log("Tenjin: connect");
    }

    /// <summary>
    /// The deferred deeplink is dropped here and this acts as a plain Connect; the Tenjin SDK sends
    /// the deeplink along with the connect.
    /// </summary>
    public virtual void Connect(string deferredDeeplink) { Connect(); }

    public virtual void SendEvent(string eventName)
    {
        events.Add(eventName);
        Debug.Log("Tenjin: event " + eventName);
    }

    public virtual void SendEvent(string eventName, string eventValue)
    {
        events.Add(eventName + "=" + eventValue);
        Debug.Log("Tenjin: event " + eventName + " = " + eventValue);
    }

    /// <summary>
    /// The receipt and signature are only stored here, and no accessor outside the class reads the
    /// stored transactions; the Tenjin SDK sends them off for purchase validation.
    /// </summary>
    public virtual void Transaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId, string receipt, string signature)
    {
        transactions.Add(new TransactionRecord
        {
            productId = productId, currencyCode = currencyCode, quantity = quantity, unitPrice = unitPrice,
            transactionId = transactionId, receipt = receipt, signature = signature
        });
        Debug.Log("Tenjin: transaction " + productId + " x" + quantity + " at " + unitPrice + " " + currencyCode);
    }
}
