/*
 * Holds the player's coin total as a BigInteger, saved as a string in PlayerPrefs under
 * BigIntCoins. Reads go through CurrentCoins, which loads the stored value on first use, and each
 * assignment writes straight back to PlayerPrefs. AddCurrency and RemoveCurrency change the total,
 * then refresh the coin text and the upgrade affordability checks.
 */
using System.Collections.Generic;
using UnityEngine;
using Keiwando.BigInteger;

public class CurrencyManager : MonoBehaviour {
	
	private BigInteger currentCoins;
	public BigInteger tempNumber = 0;
	
	private static CurrencyManager Instance = null;

	public static BigInteger CurrentCoins {
		get {
			// The static accessors go through Instance, so they need this component's Awake to
			// have run first.
			if (Instance.currentCoins == null) {
				Instance.currentCoins = GetCurrentCoins();
			}
			return Instance.currentCoins;
		} 
		set {
			Instance.currentCoins = value;
			SetCurrentCoins(Instance.currentCoins);
		}
	}

	private void Awake() {
		if (Instance == null) {
			Instance = this;
		}
		HandleExistingUser();
	}

	//We need to convert their coins to a BigInt, once
	private void HandleExistingUser() {
		// Runs only while the BigIntCoins key is missing, then the older long coin count is
		// ignored. A negative old count is stored as long.MaxValue.
		if (PlayerPrefs.HasKey("BigIntCoins")) {
			return;
		}

		long coins = SaveData.GetCoins();
		if (coins <= 0) {
			if (coins == 0) {
				CurrencyManager.SetCurrentCoins((BigInteger)0);
				return;
			}
			if (coins < 0) {
				long fixedNum = long.MaxValue;
				CurrencyManager.SetCurrentCoins((BigInteger)fixedNum);
				return;
			}
		}

		if (coins > 0) {
			CurrencyManager.SetCurrentCoins((BigInteger)coins);
			return;
		}
	}

	public static void AddCurrency(BigInteger _value) {
		BigInteger result = CurrentCoins + _value;
		CurrentCoins = result;
		UIManager.UI_Upgrades.UpdatePurchaseButton();

		string converted = GameManager.Instance.GetCurrencyForUI(CurrentCoins);
		UIManager.UI_MainMenu.coinText.text = converted;
		UIManager.UI_Currency.SetCoinText(converted);
		UIManager.UI_Currency.PopText();

		// Only additions count toward the coins earned this round.
		GameManager.Instance.AddCoinsThisRound(_value);
		UIManager.UI_Upgrades.CheckIfAnythingAffordable(CurrencyCheckType.Add);
	}
	public static void RemoveCurrency(BigInteger _value) {
		BigInteger result = CurrentCoins - _value;
		CurrentCoins = result;

		string converted = GameManager.Instance.GetCurrencyForUI(CurrentCoins);
		UIManager.UI_MainMenu.coinText.text = converted;
		UIManager.UI_Currency.SetCoinText(converted);
		UIManager.UI_Currency.PopText();
		UIManager.UI_Upgrades.CheckIfAnythingAffordable(CurrencyCheckType.Remove);
	}

	public static bool CanAfford(BigInteger _value) {
		return CurrentCoins >= _value;
	}

	static void SetCurrentCoins(BigInteger _value) {
		PlayerPrefs.SetString("BigIntCoins", _value.ToString());
		PlayerPrefs.Save();
	}

	static BigInteger GetCurrentCoins() {
		string coinData = PlayerPrefs.GetString("BigIntCoins", "0");
		// A missing key reads as "0".
		BigInteger value = new BigInteger(coinData);
		return value;
	}
}
