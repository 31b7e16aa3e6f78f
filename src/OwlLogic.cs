/*
 * The owl that visits the main menu with a gift of coins. The main menu asks CheckIfOwlAvailable
 * each time it opens: the owl shows when the tutorial is done and its visit time has come (right
 * away the first time), and the store, achievements and settings screens hide it with
 * ToggleOwlState(false). Tapping the owl (CollectOwlReward, a button) gives the owl reward -
 * UpgradeSystem.CalculateRewardForOwl, the average cost of the next upgrades - and sends the owl
 * away until owlCooldownMinutes have passed; the next visit time is kept in PlayerPrefs.
 */
using System;
using UnityEngine;
using Keiwando.BigInteger;

public class OwlLogic : MonoBehaviour
{
    public static OwlLogic Instance = null;

    private const string OWL_VISIT_TIME = "OwlVisitTime";

    [Header("Owl")]
    [SerializeField]
    private GameObject owlObject;

    [Header("Minutes until the owl visits again")]
    [SerializeField]
    private float owlCooldownMinutes = 30.0f;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void CheckIfOwlAvailable()
    {
        ToggleOwlState(IsOwlAvailable());
    }

    public void ToggleOwlState(bool _state)
    {
        if (owlObject != null)
        {
            owlObject.SetActive(_state);
        }
    }

    // Button on the owl
    public void CollectOwlReward()
    {
        if (!IsOwlAvailable())
        {
            ToggleOwlState(false);
            return;
        }

        BigInteger reward = Player.Instance.upgradeSystem.CalculateRewardForOwl();
        CurrencyManager.AddCurrency(reward);
        AudioController.Play("UI_Claim");

        PlayerPrefs.SetString(OWL_VISIT_TIME, DateTime.Now.AddMinutes(owlCooldownMinutes).ToString("o"));
        PlayerPrefs.Save();

        ToggleOwlState(false);
    }

    private bool IsOwlAvailable()
    {
        if (!SaveData.ISFTUEComplete() || !GameManager.IsCurrentGameState(GameState.Menu))
        {
            return false;
        }

        return DateTime.Now >= GetNextVisitTime();
    }

    private DateTime GetNextVisitTime()
    {
        string timeString = PlayerPrefs.GetString(OWL_VISIT_TIME);
        DateTime visitTime;

        if (string.IsNullOrEmpty(timeString) || !DateTime.TryParse(timeString, null, System.Globalization.DateTimeStyles.RoundtripKind, out visitTime))
        {
            return DateTime.Now.AddSeconds(-1);
        }

        return visitTime;
    }
}
