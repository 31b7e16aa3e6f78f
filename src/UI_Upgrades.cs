/*
 * Drives the upgrade panel for four attributes: it shows the selected attribute's title, colour,
 * description, level and next cost, enables the buy button, and marks tabs whose next upgrade the
 * player can afford. SetTabActive and OnEnable route through AdjustUpgradeInfo, which stores
 * currentAttribute, recomputes currentUpgradeCost and refreshes the button; PurchaseUpgrade spends
 * that cost and refreshes again. CheckIfAnythingAffordable sets the tab badges, using
 * GetAffordableAmount to count how many upgrades in a row the balance covers. That count and its
 * summed cost are cached per attribute, so AdjustAvailableUpgrades must shrink them after each
 * purchase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Keiwando.BigInteger;

public class UI_Upgrades : MonoBehaviour
{
    [SerializeField] private Animator upgradesAnim;

    [Header("Upgrade Tabs Animators")]
    [SerializeField] private Animator strengthButtonAnimator;
    [SerializeField] private Animator lengthButtonAnimator;
    [SerializeField] private Animator lifeButtonAnimator;
    [SerializeField] private Animator criticalButtonAnimator;

    [Header("Counter Icons")]
    [SerializeField] private GameObject strengthCounterIcon;
    [SerializeField] private GameObject lengthCounterIcon, lifeCounterIcon, criticalCounterIcon;

    [Header("Counter Text")]
    [SerializeField] private Text strengthCounterText;
    [SerializeField] private Text lengthCounterText, lifeCounterText, criticalCounterText;

    [Header("Tints")]
    [SerializeField] private Image upgradeTopTrimImage;
    [SerializeField] private Image upgradeBGTintImage;

    [Header("Upgrade Colours")]
    [SerializeField] private Color upgStrengthColor;
    [SerializeField] private Color upgLengthColor, upgLifeolor, upgCriticalColor;

    [Header("Upgrade Info")]
    [SerializeField] private Animator upgradeButtonAnim;
    [SerializeField] private Button upgradeButton;
    [SerializeField] private Text upgradeTitleText, upgradeDescriptionText, upgradeCostText, upgradeAmountText;

    /// <summary>
    /// Attribute shown in the info area; every cost, maxed check and purchase in this class acts on
    /// it.
    /// </summary>
    internal AttributeType currentAttribute;
    /// <summary>
    /// Cost of the next level of currentAttribute; it stays null until CalculateCurrentUpgradeCost
    /// first runs, which UpdatePurchaseButton guards against.
    /// </summary>
    private BigInteger currentUpgradeCost;
    
    /// <summary>
    /// Whether the panel was last played open; SetTabActive uses it to choose between opening,
    /// closing and switching tabs.
    /// </summary>
    public bool menuActive = false;

    /// <summary>
    /// Per attribute, indexed by its int value so the values must be 0 to 3, how many consecutive
    /// upgrades from the current level the balance was last found to cover.
    /// </summary>
    int[] upgradeCostArray = new int[4];
    /// <summary>
    /// Running total cost of the upgrades counted in upgradeCostArray at the same index; slots stay
    /// null until GetAffordableAmount first fills them.
    /// </summary>
    BigInteger[] currentAffordability = new BigInteger[4];
    /// <summary>
    /// True until the first CheckIfAnythingAffordable pass, which writes every counter text even
    /// for attributes that are not affordable.
    /// </summary>
    private bool firstCheck = true;

    /// <summary>
    /// Refreshing on enable brings the info area and badges in line with currency or level changes
    /// made while the panel was hidden.
    /// </summary>
    private void OnEnable() 
    {
        AdjustUpgradeInfo(currentAttribute);
        CheckIfAnythingAffordable();
    }

    public void StartGame()
    {
        GameManager.Instance.StartGame();
        PanelManager.Instance.SwitchToScreen(PanelID.MainMenu, PanelID.HUD);
    }

    #region Upgrade Menu

    /// <summary>
    /// Closing clears the Selected flag on all four tabs; opening leaves them for AdjustUpgradeInfo
    /// to set. The Up or Down clip restarts from its first frame on layer 0 on each call.
    /// </summary>
    public void ToggleUpgradeMenu(bool _enabled)
    {
        if (!_enabled) 
        {
            strengthButtonAnimator.SetBool("Selected", false);
            lengthButtonAnimator.SetBool("Selected", false);
            lifeButtonAnimator.SetBool("Selected", false);
            criticalButtonAnimator.SetBool("Selected", false);
        }
        
        upgradesAnim.Play((_enabled) ? "Up" : "Down", 0, 0);
        menuActive = _enabled;
    }

    public void SetTabActive(int _index)
    {
        // The int from the tab button is cast straight to AttributeType, so it must match one of
        // the four values handled in AdjustUpgradeInfo.
        AttributeType type = (AttributeType)_index;

        // In InGame or MiniBoss the tabs double as toggles: a tap on a closed panel opens it on
        // that tab, a tap on the already selected tab closes it and skips the refresh, and any
        // other tab just switches. In other states a tap only switches content.
        if (GameManager.IsCurrentGameState(GameState.InGame, GameState.MiniBoss)) 
        {
            if (!menuActive) 
            {
                ToggleUpgradeMenu(true);
            }
            else if (currentAttribute == type) 
            {
                ToggleUpgradeMenu(false);
                return;
            }
        }

        AdjustUpgradeInfo(type); 
    }

    private void AdjustUpgradeInfo(AttributeType _type)
    {
        currentAttribute = _type;

        // All four flags are cleared first so that only the matching branch below leaves one set.
        strengthButtonAnimator.SetBool("Selected", false);
        lengthButtonAnimator.SetBool("Selected", false);
        lifeButtonAnimator.SetBool("Selected", false);
        criticalButtonAnimator.SetBool("Selected", false);

        // The cost is recalculated before the button update because UpdatePurchaseButton reads
        // currentUpgradeCost and only computes it itself when it is null.
        CalculateCurrentUpgradeCost();
        upgradeCostText.text = GameManager.Instance.GetCurrencyForUI(currentUpgradeCost);
        UpdatePurchaseButton();

        UpgradeSystem upgradeSystem = Player.Instance.upgradeSystem;
        if (_type == AttributeType.Damage) 
        {
            strengthButtonAnimator.SetBool("Selected", true);

            upgradeTitleText.text = LocManager.instance.Get(LocIDs.Generic_Damage);
            
            upgradeTopTrimImage.color = upgStrengthColor;
            upgradeBGTintImage.color = upgStrengthColor;

            // RoundToInt leaves a whole number, so F1 always prints .0: a multiplier of 1.256
            // gives 125.6, rounds to 126 and replaces # in the localized text with "126.0".
            float playerDamagePercent = Mathf.RoundToInt(Player.Instance.upgradeSystem.GetMultiplierForUI(AttributeType.Damage) * 100);
            string upgradesDamage = LocManager.instance.Get(LocIDs.Upgrade_Damage).Replace("#", playerDamagePercent.ToString("F1"));
            upgradeDescriptionText.text = upgradesDamage;

            int playerDamageCounter = upgradeSystem.DamageCounter;
            // The shown level is the next one to buy: a counter of 4 displays "[5]", or "[MAX]"
            // once IsMaxedOut holds.
            upgradeAmountText.text = (IsMaxedOut(AttributeType.Damage)) ? "[MAX]" : "[" + (playerDamageCounter + 1).ToString() + "]";
        }
        else if (_type == AttributeType.BatteryLength) 
        {

            lengthButtonAnimator.SetBool("Selected", true);

            upgradeTitleText.text = LocManager.instance.Get(LocIDs.Generic_TorchLength);
            
            upgradeTopTrimImage.color = upgLengthColor;
            upgradeBGTintImage.color = upgLengthColor;
            
            float playerBatteryLengthPercent = Mathf.RoundToInt(Player.Instance.upgradeSystem.GetMultiplierForUI(AttributeType.BatteryLength) * 100);
            string upgradesBatteryLength = LocManager.instance.Get(LocIDs.Upgrade_Length).Replace("#", playerBatteryLengthPercent.ToString("F1"));
            upgradeDescriptionText.text = upgradesBatteryLength;

            int playerBatteryLengthCounter = upgradeSystem.BatteryLengthCounter;
            upgradeAmountText.text = (IsMaxedOut(AttributeType.BatteryLength)) ? "[MAX]" : "[" + (playerBatteryLengthCounter + 1).ToString() + "]";
        }
        else if (_type == AttributeType.BatteryLife) 
        {

            lifeButtonAnimator.SetBool("Selected", true);

            upgradeTitleText.text = LocManager.instance.Get(LocIDs.Generic_BatteryLife);
            
            upgradeTopTrimImage.color = upgLifeolor;
            upgradeBGTintImage.color = upgLifeolor;
            
            float playerBatteryLifePercent = Mathf.RoundToInt(Player.Instance.upgradeSystem.GetMultiplierForUI(AttributeType.BatteryLife) * 100);
            string upgradesBatteryLife = LocManager.instance.Get(LocIDs.Upgrade_Battery).Replace("#", playerBatteryLifePercent.ToString("F1"));
            upgradeDescriptionText.text = upgradesBatteryLife;

            int playerBatteryLifeCounter = upgradeSystem.BatteryLifeCounter;
            upgradeAmountText.text = (IsMaxedOut(AttributeType.BatteryLife)) ? "[MAX]" : "[" + (playerBatteryLifeCounter + 1).ToString() + "]";
        }
        else if (_type == AttributeType.CriticalHit) 
        {

            criticalButtonAnimator.SetBool("Selected", true);

            upgradeTitleText.text = LocManager.instance.Get(LocIDs.Generic_CriticalHit);
            
            upgradeTopTrimImage.color = upgCriticalColor;
            upgradeBGTintImage.color = upgCriticalColor;
            
            // Unlike the other three, the critical value is not rounded, so a multiplier of 0.055
            // shows as "5.5".
            float playerCriticalPercent = Player.Instance.upgradeSystem.GetMultiplierForUI(AttributeType.CriticalHit) * 100;
            string upgradesCritical = LocManager.instance.Get(LocIDs.Upgrade_Critical).Replace("#", playerCriticalPercent.ToString("F1"));
            upgradeDescriptionText.text = upgradesCritical;

            int playerCriticalCounter = upgradeSystem.CriticalCounter;
            upgradeAmountText.text = (IsMaxedOut(AttributeType.CriticalHit)) ? "[MAX]" : "[" + (playerCriticalCounter + 1).ToString() + "]";
        }
    }

    /// <summary>
    /// Compares the attribute's current multiplier with the cap from the player's increment
    /// settings. A cap of zero or less means no cap and gives false, as does an unhandled type,
    /// which leaves max at 0. With a cap of 3, a multiplier of 3 is maxed and 2.9 is not.
    /// </summary>
    private bool IsMaxedOut(AttributeType _type)
    {
        float max = 0;
        float current = 0;
        UpgradeSystem upgradeSystem = Player.Instance.upgradeSystem;

        switch (_type)
        {
            case AttributeType.Damage:
                max = Player.Instance.damageUpgradeIncrement.maxUpgradeAmount;
                current = upgradeSystem.DamageMultiplier;
                break;
            case AttributeType.BatteryLength:
                max = Player.Instance.batteryLengthUpgradeIncrement.maxUpgradeAmount;
                current = upgradeSystem.BatteryLengthMultiplier;
                break;
            case AttributeType.BatteryLife:
                max = Player.Instance.batteryLifeUpgradeIncrement.maxUpgradeAmount;
                current = upgradeSystem.BatteryLifeMultiplier;
                break;
            case AttributeType.CriticalHit:
                max = Player.Instance.criticalUpgradeIncrement.maxUpgradeAmount;
                current = upgradeSystem.CriticalMultiplier;
                break;
        }

        if (max <= 0) return false;

        if (current >= max)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Cost decides the button first; the maxed check runs afterwards, so a capped attribute stays
    /// disabled even when affordable.
    /// </summary>
    public void UpdatePurchaseButton()
    {
        if (currentUpgradeCost == null)
        {
            CalculateCurrentUpgradeCost();
        }

        bool canAfford = CurrencyManager.CanAfford(currentUpgradeCost);

        upgradeButtonAnim.SetBool ("Inactive", !canAfford);
        upgradeButton.interactable = canAfford;

        if (IsMaxedOut(currentAttribute)) 
        {
            upgradeButtonAnim.SetBool ("Inactive", true);
            upgradeButton.interactable = false;
        }
    }

    /// <summary>
    /// Order matters: the level is raised and the cached counts shrunk before currency is removed,
    /// and currentUpgradeCost still holds the pre-upgrade price until AdjustUpgradeInfo recomputes
    /// it at the end, so the charge is for the level just bought.
    /// </summary>
    public void PurchaseUpgrade()
    {
        if (!CurrencyManager.CanAfford(currentUpgradeCost)) return;

        Player.Instance.upgradeSystem.UpgradeAttribute(currentAttribute);

        // The cached counts are only adjusted while the balance is below 1000000000000, the same
        // threshold under which CheckIfAnythingAffordable shows numbers rather than "!".
        if (!CurrencyManager.CanAfford(1000000000000)) 
        {
            AdjustAvailableUpgrades(currentAttribute, currentUpgradeCost);
        }

        CurrencyManager.RemoveCurrency(currentUpgradeCost);

        AdjustUpgradeInfo(currentAttribute);
        AudioController.Play("UI_Purchase");
    }

    private void CalculateCurrentUpgradeCost()
    {
        currentUpgradeCost = Player.Instance.upgradeSystem.GetCurrentCost(currentAttribute);
    }

    /// <summary>
    /// Hides all four badges, then for each attribute from Damage to CriticalHit checks the next
    /// level's cost against the balance. A tab's Afford flag and badge show only when it is
    /// affordable and not maxed. The return value is true if any next cost is affordable, whether
    /// or not that attribute is maxed.
    /// </summary>
    public bool CheckIfAnythingAffordable(CurrencyCheckType _type = CurrencyCheckType.Normal)
    {
        bool isAffordable = false;

        strengthCounterIcon.SetActive(false);
        lengthCounterIcon.SetActive(false);
        lifeCounterIcon.SetActive(false);
        criticalCounterIcon.SetActive(false);
        
        for (AttributeType attribute = AttributeType.Damage; attribute <= AttributeType.CriticalHit; attribute++)
        {
            bool currentAfford = CurrencyManager.CanAfford(Player.Instance.upgradeSystem.GetCurrentCost(attribute));
            
            if (currentAfford) 
            {
                isAffordable = true;
            }

            switch (attribute)
            {
                case AttributeType.Damage:
                if (strengthButtonAnimator.gameObject.activeSelf) 
                {
                    strengthButtonAnimator.SetBool("Afford", (IsMaxedOut(attribute)) ? false : currentAfford);
                }
            
                // On the first pass the counter gets a computed count even when nothing is
                // affordable.
                if (firstCheck) 
                {
                    strengthCounterText.text = GetAffordableAmount(attribute, _type).ToString();
                }
            
                if (currentAfford) 
                {
                    // Below 1000000000000 the exact count from GetAffordableAmount is shown; at or
                    // above it the badge shows "!".
                    if (!CurrencyManager.CanAfford(1000000000000)) 
                    {
                        strengthCounterText.text = GetAffordableAmount(attribute, _type).ToString();
                    }
                    else
                    {
                        strengthCounterText.text = "!";
                    }
                }

                // The badge is hidden for a maxed attribute even when its next cost is affordable.
                strengthCounterIcon.SetActive((IsMaxedOut(AttributeType.Damage)) ? false : currentAfford);
                break;

                case AttributeType.BatteryLength:
                if (lengthButtonAnimator.gameObject.activeSelf) 
                {
                    lengthButtonAnimator.SetBool("Afford", (IsMaxedOut(attribute)) ? false : currentAfford);
                }

                if (firstCheck) 
                {
                    lengthCounterText.text = GetAffordableAmount(attribute, _type).ToString();
                }

                if (currentAfford) 
                {
                    if (!CurrencyManager.CanAfford(1000000000000)) 
                    {
                        lengthCounterText.text = GetAffordableAmount(attribute, _type).ToString();
                    }
                    else
                    {
                        lengthCounterText.text = "!";
                    }
                }

                lengthCounterIcon.SetActive((IsMaxedOut(AttributeType.BatteryLength)) ? false : currentAfford);
                break;

                case AttributeType.BatteryLife:
                if (lifeButtonAnimator.gameObject.activeSelf) 
                {
                    lifeButtonAnimator.SetBool("Afford", (IsMaxedOut(attribute)) ? false : currentAfford);
                }

                if (firstCheck) 
                {
                    lifeCounterText.text = GetAffordableAmount(attribute, _type).ToString();
                }

                if (currentAfford) 
                {
                    if (!CurrencyManager.CanAfford(1000000000000)) 
                    {
                        lifeCounterText.text = GetAffordableAmount(attribute, _type).ToString();
                    }
                    else
                    {
                        lifeCounterText.text = "!";
                    }
                }

                lifeCounterIcon.SetActive((IsMaxedOut(AttributeType.BatteryLife)) ? false : currentAfford);
                break;

                case AttributeType.CriticalHit:
                if (criticalButtonAnimator.gameObject.activeSelf) 
                {
                    criticalButtonAnimator.SetBool("Afford", (IsMaxedOut(attribute)) ? false : currentAfford);
                }

                if (firstCheck) 
                {
                    criticalCounterText.text = GetAffordableAmount(attribute, _type).ToString();
                }

                if (currentAfford) 
                {
                    if (!CurrencyManager.CanAfford(1000000000000)) 
                    {
                        criticalCounterText.text = GetAffordableAmount(attribute, _type).ToString();
                    }
                    else
                    {
                        criticalCounterText.text = "!";
                    }
                }

                criticalCounterIcon.SetActive((IsMaxedOut(AttributeType.CriticalHit)) ? false : currentAfford);
                break;
            }
        } 

        // Later passes only rewrite counters for affordable attributes, so unaffordable ones keep
        // their last number while their icons are hidden.
        firstCheck = false;

        return isAffordable;
    }

    /// <summary>
    /// Counts how many upgrades in a row, starting at the attribute's current level, the balance
    /// can pay for together, capped at 1000 steps. Normal recounts from zero, Add resumes from the
    /// cached count and total to take in a larger balance, and Remove drops cached levels until the
    /// balance covers the total. With a balance of 100 and next costs 30, 40, 50, Normal counts 30
    /// (total 30), then 40 (total 70), then stops at 120 and returns 2.
    /// </summary>
    private int GetAffordableAmount(AttributeType _type, CurrencyCheckType _checkType = CurrencyCheckType.Normal)
    {
        int typeIndex = (int)_type;
        
        // Fills all four slots with zero on first use; checking slot 0 alone is enough because the
        // loop fills them together.
        if (currentAffordability[0] == null) 
        {
            for (int i = 0; i < currentAffordability.Length; i++)
            {
                currentAffordability[i] = new BigInteger();
            }
        }
        
        int current = 0;
        int currentIndex = 0;
        int max = 1000;
        int incrementor = 1;

        // Add continues from the cached count, Remove starts at the last counted level and walks
        // down to 0, and Normal clears this attribute's cache before counting up from 0.
        switch (_checkType)
        {
            case CurrencyCheckType.Add:
            currentIndex = upgradeCostArray[typeIndex];
            break;
            case CurrencyCheckType.Remove:
            currentIndex = upgradeCostArray[typeIndex] - 1;
            max = 0;
            incrementor = -1;
            break;
            case CurrencyCheckType.Normal:
            currentAffordability[typeIndex] = 0;
            upgradeCostArray[typeIndex] = 0;
            break;
        }

        for (int i = currentIndex; (_checkType == CurrencyCheckType.Remove) ? i >= max : i < max; i += incrementor)
        {
            switch (_type)
            {
                case AttributeType.Damage:
                // The level priced at step i is the current counter plus i, so step 0 is the next
                // purchase.
                current = Player.Instance.upgradeSystem.DamageCounter + i;
                break;

                case AttributeType.BatteryLength:
                current = Player.Instance.upgradeSystem.BatteryLengthCounter + i;
                break;

                case AttributeType.BatteryLife:
                current = Player.Instance.upgradeSystem.BatteryLifeCounter + i;
                break;

                case AttributeType.CriticalHit:
                current = Player.Instance.upgradeSystem.CriticalCounter + i;
                break;
            }

            BigInteger currentCost = GameManager.Instance.GetUpgradeCost(current, _type);

            switch (_checkType)
            {
                case CurrencyCheckType.Remove:
                // With a cached count of 2 and total 70 from costs 30 and 40, and a balance of 50:
                // at i=1 the 70 is unaffordable, so 40 is taken off (total 30, count 1); at i=0
                // the 30 is affordable and 1 is returned. The count is clamped at 0.
                if (!CurrencyManager.CanAfford(currentAffordability[typeIndex])) 
                {
                    currentAffordability[typeIndex] -= currentCost; // Remove the current cost
                    upgradeCostArray[typeIndex]--; // Remove one upgrade

                    if (upgradeCostArray[typeIndex] <= 0) 
                    {
                        upgradeCostArray[typeIndex] = 0;
                    }
                }  
                else 
                {
                    return upgradeCostArray[typeIndex];
                }
                break;

                case CurrencyCheckType.Add:
                // A level is counted only if the balance covers it on top of everything already
                // counted; the first miss ends the count.
                if (CurrencyManager.CanAfford(currentCost + currentAffordability[typeIndex])) 
                {
                    currentAffordability[typeIndex] += currentCost; // Add the current cost
                    upgradeCostArray[typeIndex] += 1; // Add the upgrade amount
                }
                else 
                {
                    return upgradeCostArray[typeIndex];
                }
                break;

                // Normal uses the same rule as Add; it differs only in having its cache zeroed
                // above.
                default:
                if (CurrencyManager.CanAfford(currentCost + currentAffordability[typeIndex])) 
                {
                    currentAffordability[typeIndex] += currentCost; // Add the current cost
                    upgradeCostArray[typeIndex] += 1; // Add the upgrade amount
                }
                else 
                {
                    return upgradeCostArray[typeIndex];
                }
                break;
            }
        }

        // Reached when every step fits under the cap, or when Remove runs through every cached
        // level, which leaves the count at 0.
        return upgradeCostArray[typeIndex];
    }

    /// <summary>
    /// Called after a purchase: the level just bought was the first counted one, so its cost leaves
    /// the cached total and the count drops by one, and the remaining cached levels now start at
    /// the new current level. A count of 2 with total 70 from 30 and 40 becomes count 1, total 40
    /// after buying the 30.
    /// </summary>
    public void AdjustAvailableUpgrades(AttributeType _type, BigInteger _cost)
    {
        int typeIndex = (int)_type;
        currentAffordability[typeIndex] -= _cost; // Remove the current cost
        upgradeCostArray[typeIndex]--; // Remove one upgrade
    }
    #endregion
}
