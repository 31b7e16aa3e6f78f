/*
 * Registers the game's in-app products with Unity Purchasing and turns bought or restored products
 * into unlocks. Start builds the catalogue from DataManager's characters and torches marked IAP,
 * plus the first purchase package and the subscription, then initializes asynchronously. Every
 * static helper returns nothing or fails until OnInitialized stores the controller and extensions.
 * BuyProduct keeps one pair of callbacks on the instance, and ProcessPurchase or OnPurchaseFailed
 * runs one of them and clears both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour, IStoreListener
{
	public static IAPManager instance = null;

	const string IAP_PREFIX = "ghostpop_";
	const string FPP_ID = "ghostpop_fpp";
	const string SUBSCRIPTION_ID = "ghostpop_subscription";

	IStoreController storeController;
	IExtensionProvider storeExtensions;

	Action<string> purchaseSuccess;
	Action<string> purchaseFailure;

	private void Awake()
	{
		// Only the first instance registers; a later one is kept alive but is never reached
		// through the static field.
		if (instance == null)
		{
			instance = this;
		}
	}

	// DataManager has loaded the store items in its Awake
	private void Start()
	{
		InitializePurchasing();
	}

	void InitializePurchasing()
	{
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		// Each product id is IAP_PREFIX followed by the item's store_id, which GrantProduct strips
		// off again to find the item.
		foreach (KeyValuePair<string, CharacterLoaderScriptable> character in DataManager.characterData)
		{
			if (character.Value.purchaseType == PurchaseType.IAP)
			{
				builder.AddProduct(IAP_PREFIX + character.Value.store_id, ProductType.NonConsumable);
			}
		}

		foreach (KeyValuePair<string, TorchLoadScriptable> torch in DataManager.torchData)
		{
			if (torch.Value.purchaseType == PurchaseType.IAP)
			{
				builder.AddProduct(IAP_PREFIX + torch.Value.store_id, ProductType.NonConsumable);
			}
		}

		builder.AddProduct(FPP_ID, ProductType.NonConsumable);
		builder.AddProduct(SUBSCRIPTION_ID, ProductType.Subscription);

		// Initialization finishes later through OnInitialized or OnInitializeFailed; until then
		// IsInitialized is false.
		UnityPurchasing.Initialize(this, builder);
	}

	public static bool IsInitialized()
	{
		return instance != null && instance.storeController != null && instance.storeExtensions != null;
	}

	public static string GetCostText(string _productID)
	{
		Product product = GetProduct(_productID);

		if (product == null)
		{
			return string.Empty;
		}

		return product.metadata.localizedPriceString;
	}

	// Every product of the game is a single item
	public static int GetProductQuantity(string _productID)
	{
		return (GetProduct(_productID) != null) ? 1 : 0;
	}

	public static void BuyProduct(string _productID, Action<string> _success, Action<string> _failure)
	{
		if (!IsInitialized())
		{
			// The failure callback runs at once, and no callbacks are stored for this call.
			_failure("IAP not initialized");
			return;
		}

		Product product = GetProduct(_productID);

		if (product == null)
		{
			_failure("Product not found: " + _productID);
			return;
		}

		// Only one pair is kept, so a second BuyProduct before the first finishes replaces these
		// and the first's callbacks never run.
		instance.purchaseSuccess = _success;
		instance.purchaseFailure = _failure;

		Debug.Log("Purchasing product: " + _productID);
		instance.storeController.InitiatePurchase(product);
	}

	// Restored products come back through ProcessPurchase
	public static void RestoreTransactions()
	{
		if (!IsInitialized())
		{
			Debug.Log("RestoreTransactions failed: IAP not initialized");
			return;
		}

		// iOS and macOS players restore through the Apple extension; every other platform uses the
		// Google Play extension.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
		{
			instance.storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(TransactionsRestored);
		}
		else
		{
			instance.storeExtensions.GetExtension<IGooglePlayStoreExtensions>().RestoreTransactions(TransactionsRestored);
		}
	}

	static void TransactionsRestored(bool _result)
	{
		Debug.Log("RestoreTransactions finished: " + _result);
	}

	public bool IsSubscriptionActive(string _productID)
	{
		Product product = GetProduct(_productID);

		// Having a receipt counts as active; no expiry date is read here.
		return product != null && product.hasReceipt;
	}

	static Product GetProduct(string _productID)
	{
		if (!IsInitialized())
		{
			return null;
		}

		return instance.storeController.products.WithID(_productID);
	}

	// Unlocks what was bought: store items by their store_id, the first purchase package by its flag.
	// The subscription is read from the store (IsSubscriptionActive).
	void GrantProduct(string _productID)
	{
		if (_productID == FPP_ID)
		{
			SaveData.SetFPPPurchased();
			return;
		}

		if (!_productID.StartsWith(IAP_PREFIX))
		{
			return;
		}

		// For example, IAP_PREFIX followed by "abc" gives "abc", looked up as a character first,
		// then as a torch; an id found in neither grants nothing.
		string storeID = _productID.Substring(IAP_PREFIX.Length);

		if (DataManager.characterData.ContainsKey(storeID))
		{
			// An item that is already unlocked is skipped, so a restored purchase of something the
			// player owns changes nothing.
			if (SaveData.IsCharacterUnlocked(storeID) == CharacterLockState.Locked)
			{
				UI_Store.UnlockCharacter(DataManager.characterData[storeID]);
			}
		}
		else if (DataManager.torchData.ContainsKey(storeID))
		{
			if (SaveData.IsTorchUnlocked(storeID) == CharacterLockState.Locked)
			{
				UI_Store.UnlockTorch(DataManager.torchData[storeID]);
			}
		}
	}

	#region IStoreListener
	public void OnInitialized(IStoreController _controller, IExtensionProvider _extensions)
	{
		storeController = _controller;
		storeExtensions = _extensions;

		Debug.Log("IAP initialized");

		if (IsSubscriptionActive(SUBSCRIPTION_ID))
		{
			UAManager.SendSubscriptionEvent(SUBSCRIPTION_ID);
		}
	}

	public void OnInitializeFailed(InitializationFailureReason _error)
	{
		Debug.Log("IAP initialization failed: " + _error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs _args)
	{
		Product product = _args.purchasedProduct;
		string productID = product.definition.id;

		// The grant runs before the callback, and returning Complete tells Unity Purchasing that
		// the purchase is finished.
		GrantProduct(productID);

		if (product.definition.type == ProductType.Subscription)
		{
			UAManager.SaveSubscriptionProduct(product);
			UAManager.SendSubscriptionEvent(productID);
		}
		else
		{
			UAManager.ValidateRecipt(product);
		}

		// The callback is copied and both fields are cleared before it runs, so a purchase the
		// callback starts keeps its own callbacks.
		Action<string> success = purchaseSuccess;
		purchaseSuccess = null;
		purchaseFailure = null;

		if (success != null)
		{
			success(productID);
		}

		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product _product, PurchaseFailureReason _failureReason)
	{
		// The same copy-then-clear order as ProcessPurchase, so a retry started from the failure
		// callback is not wiped.
		Action<string> failure = purchaseFailure;
		purchaseSuccess = null;
		purchaseFailure = null;

		if (failure != null)
		{
			failure(_failureReason.ToString());
		}
	}
	#endregion
}
