/*
 * Caches values from Unity Remote Settings in four static typed dictionaries. Awake groups the key
 * constants into int, float, string and bool arrays and subscribes to RemoteSettings.Updated. Each
 * update clears the dictionaries and refills them with only the keys the server holds. It then
 * marks the handler synced and invokes UpdateRemoteVariables so listeners can re-read. The static
 * getters look a key up in the cache; for a key not yet received or never sent, they log the miss
 * and return the caller's default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RemoteSettingsHandler : MonoBehaviour
{
    /// <summary>
    /// Was the last update from Remote Settings successfully synced with the server?
    /// </summary>
    public static bool IsSynced { get; private set; }

    /// <summary> Define all of the keys here that will be used by this game. </summary>
    public static string ChestFrequencyMin = "Chest_Minimum";
    public static string ChestFrequencyMax = "Chest_Maximum";
    public static string PowerupFrequencyMin = "Powerup_Minimum";
    public static string PowerupFrequencyMax = "Powerup_Maximum";
    public static string BoostLength = "Boost_Length";
    public static string AdCooldown = "Ad_Cooldown";
    public static string FPPDuration = "FPP_Duration";
    public static string ControllerSensitivity = "Controller_Multiplier";
    public static string MinigameBossWavePercentage = "Boss_Minigame_Percentage";
    public static string FirstPrizeMultiplier = "Events_FirstPrize_CoinMultiplier";
    public static string SecondPrizeMultiplier = "Events_SecondPrize_CoinMultiplier";
    public static string ThirdPrizeMultiplier = "Events_ThirdPrize_CoinMultiplier";
    public static string RentCooldown = "RentCooldown";

    /// <summary>
    /// The keys from here down to EventsVersion are listed in keys_Ints, so they are read with
    /// GetInt rather than GetFloat.
    /// </summary>
    public static string FPPLevel = "FPP_Level";
    public static string RateMeLater = "Rate_Me_Later";
    public static string FirstPrizeMinimum = "Events_FirstPrize_Minimum";
    public static string SecondPrizeMinimum = "Events_SecondPrize_Minimum";
    public static string ThirdPrizeMinimum = "Events_ThirdPrize_Minimum";
    public static string EventsKillswitch = "Events_Killswitch";
    public static string EventsVersion = "Events_Version";

    /// <summary>
    /// Both of these are listed in keys_Bools and read with GetBool.
    /// </summary>
    public static string EnableIAP = "EnableIAP";
    public static string Halloween = "Halloween";

    // Subscription analytic
    public static string SubscriptionAnalytic = "Subscription_Analytic";

    /// <summary>
    /// Only these arrays decide which typed dictionary a key lands in. A key must be in the array
    /// matching its server type, or it is never cached and its getter returns the default.
    /// </summary>
    private string[] keys_Ints,
    keys_Floats,
    keys_Strings,
    keys_Bools;

    /// <summary>
    /// Being static, these work without an instance reference. They hold only keys from the latest
    /// update and stay empty until the first update arrives.
    /// </summary>
    public static Dictionary<string, int> intRemoteData = new Dictionary<string, int>();
    public static Dictionary<string, float> floatRemoteData = new Dictionary<string, float>();
    public static Dictionary<string, string> stringRemoteData = new Dictionary<string, string>();
    public static Dictionary<string, bool> boolRemoteData = new Dictionary<string, bool>();

    /// <summary>
    /// Invoked after every update once the dictionaries are refilled, so subscribers reading
    /// through the getters get the new values.
    /// </summary>
    public static Action UpdateRemoteVariables;

    void Awake()
    {
        keys_Ints = new string[]
        {
            FPPLevel,
            RateMeLater,
            FirstPrizeMinimum,
            SecondPrizeMinimum,
            ThirdPrizeMinimum,
            EventsKillswitch,
            EventsVersion
        };

        keys_Floats = new string[]
        {
            ChestFrequencyMin,
            ChestFrequencyMax,
            BoostLength,
            AdCooldown,
            FPPDuration,
            PowerupFrequencyMin,
            PowerupFrequencyMax,
            ControllerSensitivity,
            MinigameBossWavePercentage,
            FirstPrizeMultiplier,
            SecondPrizeMultiplier,
            ThirdPrizeMultiplier,
            RentCooldown
        };

        // No string keys are listed, so stringRemoteData stays empty and GetString returns the
        // caller's default for every key.
        keys_Strings = new string[]
        {
        };

        keys_Bools = new string[]
        {
            EnableIAP,
            Halloween
        };

        // Subscribing in Awake means only updates that arrive after this object wakes are cached.
        RemoteSettings.Updated += HandleRemoteUpdate;
    }

    void HandleRemoteUpdate()
    {
        // The dictionaries are refilled before IsSynced is set and listeners are called, so
        // listeners read the new values.
        PopulateDictionaries();

        // Define state of connectivity here (this is one way of doing it)
        IsSynced = true;

        UpdateRemoteVariables();
    }

    void PopulateDictionaries()
    {
        // Clearing first drops keys the server no longer sends, and it lets Add run without
        // meeting a key left from the previous update.
        intRemoteData.Clear();
        floatRemoteData.Clear();
        stringRemoteData.Clear();
        boolRemoteData.Clear();

        int keyArrayLength = keys_Ints.Length;

        for (int i = 0; i < keyArrayLength; ++i)
        {
            var key = keys_Ints[i];

            // A key the server lacks is skipped rather than stored with a default, so the getter's
            // fallback decides its value.
            if (RemoteSettings.HasKey(key))
            {
                var intVal = RemoteSettings.GetInt(key);
                intRemoteData.Add(key, intVal);
            }
        }

        keyArrayLength = keys_Floats.Length;

        for (int i = 0; i < keyArrayLength; ++i)
        {
            var key = keys_Floats[i];

            if (RemoteSettings.HasKey(key))
            {
                var floatVal = RemoteSettings.GetFloat(key);
                floatRemoteData.Add(key, floatVal);
            }
        }

        keyArrayLength = keys_Strings.Length;

        for (int i = 0; i < keyArrayLength; ++i)
        {
            var key = keys_Strings[i];

            if (RemoteSettings.HasKey(key))
            {
                var stringVal = RemoteSettings.GetString(key);
                stringRemoteData.Add(key, stringVal);
            }
        }

        keyArrayLength = keys_Bools.Length;

        for (int i = 0; i < keyArrayLength; ++i)
        {
            var key = keys_Bools[i];

            if (RemoteSettings.HasKey(key))
            {
                var boolVal = RemoteSettings.GetBool(key);
                boolRemoteData.Add(key, boolVal);
            }
        }
    }

    /// <summary>
    /// Example: before any update, GetInt(FPPLevel, 3) logs the miss and returns 3; after an update
    /// where the server holds 5 for that key, it returns 5.
    /// </summary>
    public static int GetInt(string _key, int _defaultValue)
    {
        if (!intRemoteData.ContainsKey(_key))
        {
            Debug.Log("This key does not exist in your data: " + _key);
            return _defaultValue;
        }

        return intRemoteData[_key];
    }

    public static float GetFloat(string _key, float _defaultValue)
    {
        if (!floatRemoteData.ContainsKey(_key))
        {
            Debug.Log("This key does not exist in your data: " + _key);
            return _defaultValue;
        }

        return floatRemoteData[_key];
    }

    public static string GetString(string _key, string _defaultValue)
    {
        if (!stringRemoteData.ContainsKey(_key))
        {
            Debug.Log("This key does not exist in your data: " + _key);
            return _defaultValue;
        }

        return stringRemoteData[_key];
    }

    public static bool GetBool(string _key, bool _defaultValue)
    {
        if (!boolRemoteData.ContainsKey(_key))
        {
            Debug.Log("This key does not exist in your data: " + _key);
            return _defaultValue;
        }

        return boolRemoteData[_key];
    }
}
