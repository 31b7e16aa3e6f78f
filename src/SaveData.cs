/*
 * Wraps Unity PlayerPrefs with typed static getters and setters for persistent game state,
 * including scores, coins, unlocks, settings, timers, ad and rating flags, and subscription
 * receipt fields. Most setters call PlayerPrefs.Save at once; a few only set the value and leave
 * it for the next Save. Unlocked characters and torches are also cached in static lists, loaded
 * from and saved to semicolon-separated strings. Unlocking or locking one updates the list, the
 * stored string and the lock state in DataManager together. Each getter passes its own default for
 * a missing key.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class SaveData : MonoBehaviour
{
	public const string HIGHSCORE_STRING = "HighScore";
	public const string COINS_STRING = "Coins";
	/// <summary>
	/// Has the same key text as COINS_STRING, so both constants name one stored value.
	/// </summary>
	public const string COINS_LONG_STRING = "Coins";

	public const string UNLOCKED_CHARACTERS_STRING = "UnlockedCharacters";
	public const string CURRENT_CHARACTER_STRING = "CurrentCharacter";
	public const string CURRENT_CHARACTER_INDEX_STRING = "CurrentCharacterIndex";

	public const string UNLOCKED_TORCH_STRING = "UnlockedTorches";
	public const string CURRENT_TORCH_STRING = "CurrentTorch";
	public const string CURRENT_TORCH_INDEX_STRING = "CurrentTorchIndex";

	public const string FTUE_COMPLETE = "ftueComplete";
	public const string UPGRADES_FTUE_COMPLETE = "upgradesFTUEComplete";

	public const string FIRST_CHARACTER_UNLOCKED = "FirstCharacterUnlocked";

	public const string RATEME_SHOWN = "RateMeShown";
	public const string RATEME_LATER = "RateMeLater";
	public const string GAMES_PLAYED = "GamesPlayed";

	public const string NO_ADS = "No_Ads";
	/// <summary>
	/// This is a prefix; the item id is appended to it to form each item's key.
	/// </summary>
	public const string CHARACTER_ADS_WATCHED = "AdsWatched_";
	public const string CURRENT_JACKPOT_AMOUNT = "CurrentJackpot";
	public const string FPP_END_TIME = "FPPEndTime";
	public const string FPP_PURCHASED = "FppPurchased";
	public const string DIFFICULTY_INDEX = "DifficultyIndex";
	public const string DIFFICULTY_KIT = "DifficultyKit";
	public const string CURRENT_MILESTONE = "CurrentMilstone";
	public const string PLAYER_UPGRADES = "PlayerUpgrades";
	public const string CURRENT_MILESTONE_VALUE = "CurrentMilestoneValue";
	public const string GAME_MUTED = "GameMuted";
	public const string HAPTICS_STATE = "HapticState";
	public const string CURRENT_MAX_COINS = "CurrentMaxCoins";
	public const string CURRENT_COIN_MULTI = "CurrentCoinMultipler";
	public const string TOTAL_PLAYER_DEATHS = "TotalPlayerDeaths";
	public const string CURRENT_PLAYER_DEATH_INDEX = "MilestoneIndex";
	public const string LAST_PLAYED_TIME = "LastPlayedTime";
	public const string GAMEPLAY_TIMER = "GameplayTimer";
	public const string RATEUS_BUTTON = "RateButton";
	public const string SHARE_REWARD = "ShareReward";
	public const string SUBSCRIPTION_ACTIVE = "SubscriptionActive";
	public const string UPDATE_SEEN = "UpdateSeen";
	public const string STORE_SNAP_REQUIRED = "StoreSnapRequired";
	/// <summary>
	/// These subscription names are prefixes, and CheckForSubscriptionStrings appends a product id
	/// to each.
	/// </summary>
	public const string SUB_COST_WITHOUT_CURRENCY = "Sub_CostWithoutCurrency";
	public const string SUB_CURRENCY_CODE = "Sub_CurrencyCode";
	public const string SUB_PRODUCT_ID = "Sub_ProductID";
	public const string SUB_PAYLOAD = "Sub_Payload";
	public const string SUB_TRANSACTION_ID = "Sub_TransactionID";
	public const string SUB_JSON = "Sub_Json";
	public const string SUB_SIGNATURE = "Sub_Signature";

	/// <summary>
	/// These in-memory caches are filled by the Load methods, and the Save methods write them out.
	/// </summary>
	public static List<string> unlockedCharacters = new List<string>();
	public static List<string> unlockedTorches = new List<string>();

	/// <summary>
	/// DeleteAll removes every key, subscription and achievement data included. The lists are
	/// cleared too because they live in memory, and a later save would otherwise write them back.
	/// </summary>
	public static void ClearAllData()
	{
		PlayerPrefs.DeleteAll();
		AchievementManager.ResetAllAchievements();
		unlockedCharacters.Clear();
		unlockedTorches.Clear();
		PlayerPrefs.Save();
	}

	public static void SetHighscore(int _highscore)
	{
		PlayerPrefs.SetInt(HIGHSCORE_STRING, _highscore);
		PlayerPrefs.Save();
	}

	public static int GetHighscore()
	{
		return PlayerPrefs.GetInt(HIGHSCORE_STRING, 0);
	}

	public static void SetCoins(int _coins)
	{
		// The int overload widens to long and then saves to disk; the long overload only sets the
		// value.
		SetCoins((long)_coins);
		PlayerPrefs.Save();
	}

	public static void SetCoins(long _coins)
	{
		// Coins are stored as a decimal string because PlayerPrefs has no long type, which allows
		// values beyond int range.
		string tempValue = _coins.ToString();
		PlayerPrefs.SetString(COINS_STRING, tempValue);
	}

	public static long GetCoins()
    {
        string tempString = PlayerPrefs.GetString(COINS_STRING, "0");
		// long.Parse throws if the stored text is not a whole number; with no key, the default "0"
		// parses to 0.
		return long.Parse(tempString);
    }

	public static void SetPlayerUpgrades(string _stats)
	{
		PlayerPrefs.SetString(PLAYER_UPGRADES, _stats);
		PlayerPrefs.Save();
	}

	public static string GetPlayerUpgrades()
	{
		return PlayerPrefs.GetString(PLAYER_UPGRADES, string.Empty);
	}

	public static void SetCurrentJackpot(float _amount)
	{
		PlayerPrefs.SetFloat(CURRENT_JACKPOT_AMOUNT, _amount);
		PlayerPrefs.Save();
	}

	public static float GetCurrentJackpot()
	{
		return PlayerPrefs.GetFloat(CURRENT_JACKPOT_AMOUNT, 0f);
	}

	public static void LoadUnlockedCharacters()
	{
        string _unlockedChars = PlayerPrefs.GetString(UNLOCKED_CHARACTERS_STRING);

		// Example: stored "A;B;" splits into A, B and an empty entry, and the empty entry is
		// skipped, as is any name already listed. The list is not cleared first, so loading merges
		// into what is already cached.
		string[] unlockedAry = _unlockedChars.Split(';');
		for (int i = 0; i < unlockedAry.Length; i++)
		{
			if (!string.IsNullOrEmpty(unlockedAry[i]) && !unlockedCharacters.Contains(unlockedAry[i]))
				unlockedCharacters.Add(unlockedAry[i]);
		}
	}

	public static void SaveUnlockedCharacters()
	{
		// Each name is followed by a semicolon, so the string ends with one, and an empty list
		// stores an empty string.
		string unlockedString = string.Empty;
		for (int i = 0; i < unlockedCharacters.Count; i++)
		{
			unlockedString += unlockedCharacters[i];
			unlockedString += ";";
		}

		PlayerPrefs.SetString(UNLOCKED_CHARACTERS_STRING, unlockedString);
		PlayerPrefs.Save();
	}

	public static void UnlockCharacter(string _name)
	{
		// A name already in the list is ignored; for a new one, the list is saved before the
		// DataManager entry is marked unlocked.
		if (!unlockedCharacters.Contains(_name))
		{
			unlockedCharacters.Add(_name);
			SaveUnlockedCharacters();
			DataManager.characterData[_name].lockState = CharacterLockState.Unlocked;
		}
	}

	public static void LockCharacter(string _name)
	{
		if (unlockedCharacters.Contains(_name))
		{
			unlockedCharacters.Remove(_name);
			SaveUnlockedCharacters();
			DataManager.characterData[_name].lockState = CharacterLockState.Locked;
		}
	}

	/// <summary>
	/// Answers from the cached list only, so stored unlocks count only after LoadUnlockedCharacters
	/// has run.
	/// </summary>
	public static CharacterLockState IsCharacterUnlocked(string _name)
	{
		return unlockedCharacters.Contains(_name) ? CharacterLockState.Unlocked : CharacterLockState.Locked;
	}

	public static void SetFirstCharacterUnlocked()
	{
		PlayerPrefs.SetInt(FIRST_CHARACTER_UNLOCKED, 1);
		PlayerPrefs.Save();
	}

	public static bool IsFirstCharacterUnlocked()
	{
		return PlayerPrefs.GetInt(FIRST_CHARACTER_UNLOCKED, 0) == 1;
	}

	public static void SetGamesPlayed(int _amount)
	{
		PlayerPrefs.SetInt(GAMES_PLAYED, _amount);
		PlayerPrefs.Save();
	}

	public static int GetGamesPlayed()
	{
		return PlayerPrefs.GetInt(GAMES_PLAYED, 0);
	}

	public static void SetItemAdsWatched(string _itemID, int _totalAdsWatched)
	{
		PlayerPrefs.SetInt(CHARACTER_ADS_WATCHED + _itemID, _totalAdsWatched);
		PlayerPrefs.Save();
	}

	public static int GetItemAdsWatched(string _itemID)
	{
		return PlayerPrefs.GetInt(CHARACTER_ADS_WATCHED + _itemID, 0);
	}

	public static void SetCurrentCharacterString(string _character)
	{
		PlayerPrefs.SetString(CURRENT_CHARACTER_STRING, _character);
		PlayerPrefs.Save();
	}

	public static string GetCurrentCharacterString()
	{
		return PlayerPrefs.GetString(CURRENT_CHARACTER_STRING);
	}

	public static void SetCurrentCharacterIndex(int _index)
	{
		PlayerPrefs.SetInt(CURRENT_CHARACTER_INDEX_STRING, _index);
		PlayerPrefs.Save();
	}

	public static int GetCurrentCharacterIndex()
	{
		// Returns 0 when the key was never set.
		return PlayerPrefs.GetInt(CURRENT_CHARACTER_INDEX_STRING);
	}

	public static void LoadUnlockedTorches()
	{
        string _unlockedTorches = PlayerPrefs.GetString(UNLOCKED_TORCH_STRING);

		string[] unlockedAry = _unlockedTorches.Split(';');
		for (int i = 0; i < unlockedAry.Length; i++)
		{
			// Uses the same format and merge rules as LoadUnlockedCharacters.
			if (!string.IsNullOrEmpty(unlockedAry[i]) && !unlockedTorches.Contains(unlockedAry[i]))
				unlockedTorches.Add(unlockedAry[i]);
		}
	}

	public static void SaveUnlockedTorches()
	{
		string unlockedString = string.Empty;
		for (int i = 0; i < unlockedTorches.Count; i++)
		{
			unlockedString += unlockedTorches[i];
			unlockedString += ";";
		}

		PlayerPrefs.SetString(UNLOCKED_TORCH_STRING, unlockedString);
		PlayerPrefs.Save();
	}

	public static void UnlockTorch(string _name)
	{
		if (!unlockedTorches.Contains(_name))
		{
			unlockedTorches.Add(_name);
			SaveUnlockedTorches();
			// Works like UnlockCharacter but on DataManager.torchData; torches reuse
			// CharacterLockState.
			DataManager.torchData[_name].lockState = CharacterLockState.Unlocked;
		}
	}

	public static void LockTorch(string _name)
	{
		if (unlockedTorches.Contains(_name))
		{
			unlockedTorches.Remove(_name);
			SaveUnlockedTorches();
			DataManager.torchData[_name].lockState = CharacterLockState.Locked;
		}
	}

	public static CharacterLockState IsTorchUnlocked(string _name)
	{
		return unlockedTorches.Contains(_name) ? CharacterLockState.Unlocked : CharacterLockState.Locked;
	}

	public static void SetCurrentTorchString(string _torch)
	{
		PlayerPrefs.SetString(CURRENT_TORCH_STRING, _torch);
		PlayerPrefs.Save();
	}

	public static string GetCurrentTorchString()
	{
		return PlayerPrefs.GetString(CURRENT_TORCH_STRING);
	}

	public static void SetCurrentTorchIndex(int _index)
	{
		PlayerPrefs.SetInt(CURRENT_TORCH_INDEX_STRING, _index);
		PlayerPrefs.Save();
	}

	public static int GetCurrentTorchIndex()
	{
		return PlayerPrefs.GetInt(CURRENT_TORCH_INDEX_STRING);
	}

	public static void SetAchievement(string _id, string _data)
	{
		// The id is used unchanged as the key, so achievement ids share one key space with every
		// other key here.
		PlayerPrefs.SetString(_id, _data);
		PlayerPrefs.Save();
	}

	public static string GetAchievement(string _id)
	{
		return PlayerPrefs.GetString(_id, string.Empty);
	}

	public static void SetFTUEComplete()
	{
		// There is no Save call here, so the flag reaches disk on the next PlayerPrefs.Save or
		// when Unity saves on quit.
		PlayerPrefs.SetInt(FTUE_COMPLETE, 1);
	}

	public static bool ISFTUEComplete()
	{
		// Also true once any game has been played, even if the flag was never set.
		return PlayerPrefs.GetInt(FTUE_COMPLETE) == 1 || GetGamesPlayed() > 0;
	}

	public static void SetUpgradesFTUEComplete()
	{
		PlayerPrefs.SetInt(UPGRADES_FTUE_COMPLETE, 1);
	}

	public static bool ISUpgradesFTUEComplete()
	{
		// Also true once the current milestone is above 0, whether or not the flag is set.
		return PlayerPrefs.GetInt(UPGRADES_FTUE_COMPLETE) == 1 || GetCurrentMilestone() > 0;
	}

	public static void SetRateMeSeen()
	{
		PlayerPrefs.SetInt(RATEME_SHOWN, 1);
		PlayerPrefs.Save();
	}

	public static bool RateMeSeen()
	{
		return PlayerPrefs.GetInt(RATEME_SHOWN, 0) == 1;
	}

	public static void SetRateMeLater()
	{
		// Stores the games-played count at the moment of deferral. Example: after 4 games it
		// stores 4 and RateMeLater() returns true; with 0 games played it stores 0 and
		// RateMeLater() stays false.
		PlayerPrefs.SetInt(RATEME_LATER, GetGamesPlayed());
		PlayerPrefs.Save();
	}

	public static bool RateMeLater()
	{
		return PlayerPrefs.GetInt(RATEME_LATER, 0) >= 1;
	}

	public static int GetRateMeLaterValue()
	{
		return PlayerPrefs.GetInt(RATEME_LATER, 0);
	}

	public static void SetNoAds()
	{
		PlayerPrefs.SetInt(NO_ADS, 1);
		PlayerPrefs.Save();
	}

	public static bool GetNoAds()
	{
		return PlayerPrefs.GetInt(NO_ADS, 0) == 1;
	}

	public static void SetFPPEndTime(string _time)
	{
		PlayerPrefs.SetString(FPP_END_TIME, _time);
		PlayerPrefs.Save();
	}

	public static string GetFPPEndTime()
	{
		return PlayerPrefs.GetString(FPP_END_TIME, string.Empty);
	}

	public static void SetFPPPurchased()
	{
		PlayerPrefs.SetInt(FPP_PURCHASED, 1);
		PlayerPrefs.Save();
	}

	public static bool IsFPPPurchased()
	{
		return PlayerPrefs.GetInt(FPP_PURCHASED, 0) == 1;
	}

	public static void SetSubscription(int _active)
	{
		PlayerPrefs.SetInt(SUBSCRIPTION_ACTIVE, _active);
		PlayerPrefs.Save();
	}

	public static bool IsSubscriptionActive()
	{
		return PlayerPrefs.GetInt(SUBSCRIPTION_ACTIVE, 0) == 1;
	}

	public static void SetCurrentDifficultyIndex(int _index)
	{
		PlayerPrefs.SetInt(DIFFICULTY_INDEX, _index);
		PlayerPrefs.Save();
	}

	public static int GetCurrentDifficultyIndex()
	{
		// Defaults to 1, unlike the kit difficulty below, which defaults to 0.
		return PlayerPrefs.GetInt(DIFFICULTY_INDEX, 1);
	}

	public static void SetCurrentKitDifficulty(int _index)
	{
		PlayerPrefs.SetInt(DIFFICULTY_KIT, _index);
		PlayerPrefs.Save();
	}

	public static int GetCurrentKitDifficulty()
	{
		return PlayerPrefs.GetInt(DIFFICULTY_KIT, 0);
	}

	public static void SetCurrentMilestone(int _index)
	{
		PlayerPrefs.SetInt(CURRENT_MILESTONE, _index);
		PlayerPrefs.Save();
	}

	public static int GetCurrentMilestone()
	{
		return PlayerPrefs.GetInt(CURRENT_MILESTONE, 0);
	}

	public static void SetCurrentMilestoneValue(int _value)
	{
		PlayerPrefs.SetInt(CURRENT_MILESTONE_VALUE, _value);
		PlayerPrefs.Save();
	}

	public static int GetCurrentMilestoneValue()
	{
		return PlayerPrefs.GetInt(CURRENT_MILESTONE_VALUE, 0);
	}

	public static void SetCurrentMaxCoins(float _value)
	{
		PlayerPrefs.SetFloat(CURRENT_MAX_COINS, _value);
		PlayerPrefs.Save();
	}

	public static float GetCurrentMaxCoins()
	{
		// Defaults to 200 when never set.
		return PlayerPrefs.GetFloat(CURRENT_MAX_COINS, 200f);
	}

	public static void SetCurrentCoinsMultiplier(float _value)
	{
		PlayerPrefs.SetFloat(CURRENT_COIN_MULTI, _value);
		PlayerPrefs.Save();
	}

	public static float GetCurrentCoinMultiplier()
	{
		return PlayerPrefs.GetFloat(CURRENT_COIN_MULTI, 1f);
	}

	public static void SetMutedState(int _index)
	{
		PlayerPrefs.SetInt(GAME_MUTED, _index);
		PlayerPrefs.Save();
	}

	public static bool IsGameMuted()
	{
		return PlayerPrefs.GetInt(GAME_MUTED, 0) == 1;
	}

	public static void SetHapticState(int _index)
	{
		PlayerPrefs.SetInt(HAPTICS_STATE, _index);
		PlayerPrefs.Save();
	}

	public static bool AreHapticsOff()
	{
		// A stored 1 means haptics are off; the default 0 means they are on.
		return PlayerPrefs.GetInt(HAPTICS_STATE, 0) == 1;
	}

	public static void SetPlayerDeathCount(int _amount)
	{
		PlayerPrefs.SetInt(TOTAL_PLAYER_DEATHS, _amount);
		PlayerPrefs.Save();
	}

	public static int GetTotalDeathCount()
	{
		return PlayerPrefs.GetInt(TOTAL_PLAYER_DEATHS, 0);
	}

	public static void SetPlayerDeathMilestoneIndex(int _value)
	{
		PlayerPrefs.SetInt(CURRENT_PLAYER_DEATH_INDEX, _value);
		PlayerPrefs.Save();
	}

	public static int GetPlayerDeathMilestone()
	{
		return PlayerPrefs.GetInt(CURRENT_PLAYER_DEATH_INDEX, 0);
	}

	public static DateTime GetLastPlayedTime()
	{
		// With no stored time, the default is the current time in the same format, so a first call
		// returns now, truncated to whole seconds. The setter and getter share this format and the
		// invariant culture, so the stored text parses back.
		string tempTime = PlayerPrefs.GetString(LAST_PLAYED_TIME, DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture));

		DateTime converted = DateTime.ParseExact(tempTime, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
		return converted;
	}

	public static void UpdateLastPlayedTime()
	{
		// There is no Save call, so the new time reaches disk only on a later Save or on quit.
		PlayerPrefs.SetString(LAST_PLAYED_TIME, DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture));
	}

	public static void SetGameplayTimer(float _timer)
	{
		PlayerPrefs.SetFloat(GAMEPLAY_TIMER, _timer);
		PlayerPrefs.Save();
	}

	public static float GetGameplayTimer()
	{
		return PlayerPrefs.GetFloat(GAMEPLAY_TIMER, 0f);
	}
	
	public static void SetRateButtonCounter(int _counter)
	{
		PlayerPrefs.SetInt(RATEUS_BUTTON, _counter);
		PlayerPrefs.Save();
	}
	
	public static int GetRateButtonCounter()
	{
		return PlayerPrefs.GetInt(RATEUS_BUTTON, 0);
	}

	public static DateTime GetIncentiveShareTime()
	{
		string timeString = PlayerPrefs.GetString(SHARE_REWARD);

		if (string.IsNullOrEmpty(timeString))
		{
			// With nothing stored, a time one second in the past is returned, so it already counts
			// as passed when compared with now.
			return DateTime.Now.AddSeconds(-1);
		}
		else
		{
			return System.Convert.ToDateTime(timeString, CultureInfo.InvariantCulture);
		}
	}

	public static void SetIncentiveShareTime()
	{
		// Stores now plus one day as invariant-culture text, matching the culture used by the
		// Convert call in the getter.
		PlayerPrefs.SetString(SHARE_REWARD, DateTime.Now.AddDays(1).ToString(CultureInfo.InvariantCulture));
		PlayerPrefs.Save();
	}
	
	public static bool GetUpdateSeen()
	{
		return PlayerPrefs.GetInt(UPDATE_SEEN, 0) == 1;
	}
	
	public static void SetUpdateSeen()
	{
		// Sets the flag without calling Save.
		PlayerPrefs.SetInt(UPDATE_SEEN, 1);
	}

	public static bool GetStoreSnapRequired()
	{
		return PlayerPrefs.GetInt(STORE_SNAP_REQUIRED, 0) == 1;
	}

	public static void SetStoreSnapRequired(bool _val)
	{
		// Stores true as 1 and false as 0, the value the getter compares against. There is no Save
		// call here either.
		if (_val)
			PlayerPrefs.SetInt(STORE_SNAP_REQUIRED, 1);
		else
			PlayerPrefs.SetInt(STORE_SNAP_REQUIRED, 0);
	}

	public static void SetSubscriptionString(string _key, string _val)
	{
		// The caller supplies the full key, and nothing is written to disk here.
		PlayerPrefs.SetString(_key, _val);
	}

	public static string GetSubscriptionString(string _key, string defaultVal)
	{
		return PlayerPrefs.GetString(_key, defaultVal);
	}

	public static bool CheckForSubscriptionStrings(string _id)
	{
		// Returns true only when all seven receipt fields exist for this id, each under its prefix
		// joined to the id; a single missing key gives false.
		if (PlayerPrefs.HasKey(SUB_COST_WITHOUT_CURRENCY + _id) 
			&& PlayerPrefs.HasKey(SUB_CURRENCY_CODE + _id)
			&& PlayerPrefs.HasKey(SUB_PRODUCT_ID + _id)
			&& PlayerPrefs.HasKey(SUB_PAYLOAD + _id)
			&& PlayerPrefs.HasKey(SUB_TRANSACTION_ID + _id)
			&& PlayerPrefs.HasKey(SUB_JSON + _id)
			&& PlayerPrefs.HasKey(SUB_SIGNATURE + _id))
			return true;

		return false;
	}
}
