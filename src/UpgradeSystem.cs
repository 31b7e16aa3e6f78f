/*
 * Tracks how many times each of four player attributes has been upgraded and turns those counts
 * into stat multipliers. The counts live in a serializable PlayerAttributes that is saved as JSON
 * through SaveData. The constructor loads them and computes every multiplier, and UpgradeAttribute
 * raises one count, recomputes its multiplier, reports analytics and saves. Costs come from
 * GameManager per count, and CalculateRewardForOwl averages them. Construction reads
 * Player.Instance, so the player must exist first.
 */
using System.Collections.Generic;
using Keiwando.BigInteger;
using UnityEngine;

/// <summary>
/// Serializable so that JsonUtility writes these public counters; every counter starts at zero for
/// a new save.
/// </summary>
[System.Serializable]
public class PlayerAttributes
{
	public int damageCounter;
	public int batteryLifeCounter;
	public int batteryLengthCounter;
	public int criticalCounter;

	public PlayerAttributes()
	{
		this.damageCounter = 0;
		this.batteryLifeCounter = 0;
		this.batteryLengthCounter = 0;
		this.criticalCounter = 0;
	}
}

public class UpgradeSystem
{
	/// <summary>
	/// Cached multipliers, recomputed whenever their counter changes; a value of 1 means no bonus.
	/// </summary>
	float damageMultiplier;
	float batteryLifeMultiplier;
	float batteryLengthMultiplier;
	float criticalMultiplier;

	PlayerAttributes attributes;

	public UpgradeSystem()
	{	
		LoadAndDeserialze();

		// Battery length and critical use the capped formula, while damage and battery life grow
		// linearly.
		CalculateMultiplier(attributes.damageCounter, Player.Instance.damageUpgradeIncrement.upgradeIncrement, out damageMultiplier);
		CalculateMultiplier(attributes.batteryLifeCounter, Player.Instance.batteryLifeUpgradeIncrement.upgradeIncrement, out batteryLifeMultiplier);
		CalculateMultiplier(attributes.batteryLengthCounter, Player.Instance.batteryLengthUpgradeIncrement.upgradeIncrement, out batteryLengthMultiplier, true);
		CalculateMultiplier(attributes.criticalCounter, Player.Instance.criticalUpgradeIncrement.upgradeIncrement, out criticalMultiplier, true, true);

		CalculateRewardForOwl();
	}

	public float DamageMultiplier { get => damageMultiplier; private set => damageMultiplier = value; }
	public float BatteryLifeMultiplier { get => batteryLifeMultiplier; private set => batteryLifeMultiplier = value; }
	public float BatteryLengthMultiplier { get => batteryLengthMultiplier; private set => batteryLengthMultiplier = value; }
	public float CriticalMultiplier { get => criticalMultiplier; private set => criticalMultiplier = value; }
  
	public int DamageCounter{ get => attributes.damageCounter; }
	public int BatteryLifeCounter{ get => attributes.batteryLifeCounter; }
	public int BatteryLengthCounter{ get => attributes.batteryLengthCounter; }
	public int CriticalCounter{ get => attributes.criticalCounter; }

	/// <summary>
	/// Each case raises one counter and recalculates only that multiplier. The hasMax and critical
	/// flags match the constructor's, so a reload gives the same values.
	/// </summary>
	public void UpgradeAttribute(AttributeType _type)
	{
		switch(_type)
		{
			case AttributeType.Damage:
				{
					attributes.damageCounter++;
					CalculateMultiplier(attributes.damageCounter, Player.Instance.damageUpgradeIncrement.upgradeIncrement, out damageMultiplier);
				}
			break;
           
			case AttributeType.BatteryLife:
				{
					attributes.batteryLifeCounter++;
					CalculateMultiplier(attributes.batteryLifeCounter, Player.Instance.batteryLifeUpgradeIncrement.upgradeIncrement, out batteryLifeMultiplier);
				}
				break;

			case AttributeType.BatteryLength:
				{
					attributes.batteryLengthCounter++;
					CalculateMultiplier(attributes.batteryLengthCounter, Player.Instance.batteryLengthUpgradeIncrement.upgradeIncrement, out batteryLengthMultiplier, true);
				}
				break;

      case AttributeType.CriticalHit:
        {
          attributes.criticalCounter++;
          CalculateMultiplier(attributes.criticalCounter, Player.Instance.criticalUpgradeIncrement.upgradeIncrement, out criticalMultiplier, true, true);
        }
        break;
		}

		SendAnalytics(_type);
		AchievementManager.RegisterAchievement(AchievementType.UpgradeItem, 0, 1);

		var coinsPerMin = GameManager.Instance.GetCoinsPerMinuteOffline();

		UIManager.UI_MainMenu.SetOfflineCoinsText(GameManager.Instance.GetCurrencyForUI(coinsPerMin)+"/min");

		// The save is written on every upgrade, so the new counter survives a restart.
		SerializeAndSave();
	}

	/// <summary>
	/// Linear case: counter times increment plus 1, so 3 upgrades at 0.1 give 1.3. The capped and
	/// critical cases add 1 to Player.CalculateIncrementsTotal instead, with the critical flag
	/// passed through, and _isCritical takes priority over hasMax.
	/// </summary>
	void CalculateMultiplier(int _amountIncremented, float _incrementAmount, out float _multiplier, bool hasMax = false, bool _isCritical = false)
	{
    if(_isCritical)
    {
      _multiplier = Player.Instance.CalculateIncrementsTotal(_amountIncremented, _incrementAmount, true) + 1; // 1 is the base multiplier value - i.e doing normal damage
    }
    else if(hasMax)
		{
			_multiplier = Player.Instance.CalculateIncrementsTotal(_amountIncremented, _incrementAmount) + 1; // 1 is the base multiplier value - i.e doing normal damage
		}
		else
		{
			_multiplier = _amountIncremented * _incrementAmount + 1;
		}
	}

	/// <summary>
	/// Returns the bonus the next level would give, without the base 1: damage at counter 2 with a
	/// 0.1 increment gives 0.3, not 1.3. Battery length and critical use CalculateIncrementsTotal
	/// for counter + 1, and an unlisted type returns 0.
	/// </summary>
	public float GetMultiplierForUI(AttributeType _type)
	{
		float incrementVal = 0;

		switch(_type)
		{
			case AttributeType.Damage:
				incrementVal = (DamageCounter + 1) * Player.Instance.damageUpgradeIncrement.upgradeIncrement;
			break;
      
			case AttributeType.BatteryLength:
				incrementVal = Player.Instance.CalculateIncrementsTotal(BatteryLengthCounter + 1, Player.Instance.batteryLengthUpgradeIncrement.upgradeIncrement);
				break;

			case AttributeType.BatteryLife:
				incrementVal = (BatteryLifeCounter + 1) * Player.Instance.batteryLifeUpgradeIncrement.upgradeIncrement;
				break;

      case AttributeType.CriticalHit:
        incrementVal = Player.Instance.CalculateIncrementsTotal(CriticalCounter + 1, Player.Instance.criticalUpgradeIncrement.upgradeIncrement, true);
        break;
		}

		return incrementVal;
	}

	void SerializeAndSave()
	{
		string _json = JsonUtility.ToJson(attributes);
		SaveData.SetPlayerUpgrades(_json);
	}

	void LoadAndDeserialze()
	{
		var json = SaveData.GetPlayerUpgrades();
		var _atributes = JsonUtility.FromJson<PlayerAttributes>(json);
		// A null parse result falls back to all-zero counters, and the record is then written
		// straight back so the save holds a full object.
		if(_atributes == null)
		{
			_atributes = new PlayerAttributes();
		}

		this.attributes = _atributes;

		SerializeAndSave();
	}

	/// <summary>
	/// The cost depends on the type and its current counter; any other type costs 100.
	/// </summary>
	public BigInteger GetCurrentCost(AttributeType _type)
	{
		switch(_type)
		{
			case AttributeType.Damage:
				return GameManager.Instance.GetUpgradeCost(DamageCounter, _type);
			
			case AttributeType.BatteryLength:
				return GameManager.Instance.GetUpgradeCost(BatteryLengthCounter, _type);
			
			case AttributeType.BatteryLife:
				return GameManager.Instance.GetUpgradeCost(BatteryLifeCounter, _type);
        
      case AttributeType.CriticalHit:
        return GameManager.Instance.GetUpgradeCost(CriticalCounter, _type);

			default:
				return 100;
		}
	}

	/// <summary>
	/// Sends a Skill Upgraded event with the type name. The dictionary always has one entry, so
	/// PayloadCustomEvent sends it.
	/// </summary>
	void SendAnalytics(AttributeType _type)
	{
		var dict = new Dictionary<string,object>();
		dict.Add("Upgrade Type", _type.ToString());
		
		AnalyticsManager.PayloadCustomEvent("Skill Upgraded", dict);
	}

  /// <summary>
  /// Walks the enum values from 0 through CriticalHit, sums each cost, then divides by 4 with a
  /// floor of 100. For example, costs of 50, 60, 70 and 80 sum to 260 and average 65, which is
  /// raised to 100. Any value in that range that is not one of the four cost cases adds the default
  /// 100.
  /// </summary>
  public BigInteger CalculateRewardForOwl()
  {
    BigInteger averageValue = 0;

    for (AttributeType type = 0; type <= AttributeType.CriticalHit; type++)
    {
			averageValue += GetCurrentCost(type);
    }

    averageValue = BigInteger.Divide(averageValue, 4);

    if(averageValue <= 100)
    {
      averageValue = 100;
    }

    return averageValue;
  }

  /// <summary>
  /// Overrides only the cached multipliers from the given counters. The saved attributes, the
  /// Counter properties and the save data stay unchanged, and the next UpgradeAttribute
  /// recalculates its multiplier from the saved counter.
  /// </summary>
  public void SetUpgradesForMinigame(int _damageCounter, int _lengthCounter, int _lifeCounter, int _criticalCounter)
  {
    PlayerAttributes playerAttrs = new PlayerAttributes();
    playerAttrs.damageCounter = _damageCounter;
	playerAttrs.batteryLengthCounter = _lengthCounter;
	playerAttrs.batteryLifeCounter = _lifeCounter;
	playerAttrs.criticalCounter = _criticalCounter;

	CalculateMultiplier(playerAttrs.damageCounter, Player.Instance.damageUpgradeIncrement.upgradeIncrement, out damageMultiplier);
	CalculateMultiplier(playerAttrs.batteryLifeCounter, Player.Instance.batteryLifeUpgradeIncrement.upgradeIncrement, out batteryLifeMultiplier);
	CalculateMultiplier(playerAttrs.batteryLengthCounter, Player.Instance.batteryLengthUpgradeIncrement.upgradeIncrement, out batteryLengthMultiplier, true);
	CalculateMultiplier(playerAttrs.criticalCounter, Player.Instance.criticalUpgradeIncrement.upgradeIncrement, out criticalMultiplier, true, true);

  }
}
