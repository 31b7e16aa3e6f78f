/*
 * Runs the end-of-round jackpot popup. It shows the coins earned this round and offers a rewarded
 * ad when there are any; a successful ad triggers the spin. DetermineJackpot rolls a multiplier
 * and stores the multiplied coin total. RefreshCoinsEarned later displays that total and adds it
 * to the player's currency, so DetermineJackpot has to run first.
 */
using System.Collections.Generic;
using Keiwando.BigInteger;
using UnityEngine;
using UnityEngine.UI;

public class UI_Jackpot : MonoBehaviour
{
    [Header("Animator")]
    [SerializeField]
    Animator jackpotAnimator = null;

    [Header("Text Hookup")]
    [SerializeField]
    Text jackpotResultText = null;
    [SerializeField]
    Text coinsEarnedInRoundText = null;
    [SerializeField]
    Text youNeedCoinsText = null;

    [Header("Buttons")]
    [SerializeField]
    Button watchAdButton = null;
    [SerializeField]
    Button sweetButton = null;

    [SerializeField]
    Button dismissButton = null;

    BigInteger jackPotCoinAmount;

    private void OnEnable()
    {
        coinsEarnedInRoundText.text = GameManager.Instance.GetCurrencyForUI(GameManager.Instance.CoinsEarnedThisRound);

        // With zero coins, the ad button is hidden and the text asking for coins is shown instead.
        bool _coinsEarned = GameManager.Instance.CoinsEarnedThisRound > (BigInteger)0;

        watchAdButton.gameObject.SetActive(_coinsEarned);
        youNeedCoinsText.gameObject.SetActive(!_coinsEarned);

        AudioController.Play("Jackpot_Enter");
    }

    public void WatchAd()
    {
        Dictionary<string, object> jackPotAdWatched = new Dictionary<string, object>
        {
            {"Reward_Type", "Jackpot"}
        };

        AnalyticsManager.PayloadCustomEvent("rewarded_ad", jackPotAdWatched);
        // Both failure and user cancel route to AdFailed, which only logs, so the popup stays open
        // and no spin happens.
        AdManager.ShowVideoAd(successCallback: AdSuccessful, failedToShowAdCallback: AdFailed, userCancelledAdCallBack: AdFailed);
    }

    void AdSuccessful()
    {
        // A successful ad starts the spin, records the watch time, clears the waiting flag and
        // resets the stored jackpot to zero.
        jackpotAnimator.SetTrigger("Spin");
        GameManager.previousAdWatchTime = System.DateTime.Now;
        GameManager.adWaiting = false;
        SaveData.SetCurrentJackpot(0f);

        AudioController.Play("Jackpot_Spin");
    }

    void AdFailed()
    {
        Debug.Log("Ad Failed");
    }

    public void DetermineJackpot()
    {
        float multiplier = GetReward();

        // Example: 200 coins this round with a multiplier of 2.5 stores 500 and shows "x2.5".
        jackPotCoinAmount = GameManager.MultiplierBigIntByFloat(GameManager.Instance.CoinsEarnedThisRound, multiplier);
        jackpotResultText.text = "x" + multiplier.ToString();
    }

    public void RefreshCoinsEarned()
    {
        coinsEarnedInRoundText.text = GameManager.Instance.GetCurrencyForUI(jackPotCoinAmount);
        CurrencyManager.AddCurrency(jackPotCoinAmount);
    }

    public void PopupOff()
    {
        GameManager.Instance.OpenMenuFromJackpot();
        PanelManager.Instance.popupController.PopupCancelled();
    }

    float GetReward()
    {
        // The roll runs from 0 to 99, because the int overload of Random.Range excludes its
        // maximum.
        int randomValue = Random.Range(0, 100);

        AudioController.Play("Jackpot_Reveal");
        AudioController.Stop("Jackpot_Spin");

        JackpotData[] jackpotDataArray = DesignManager.Instance.jackpotData;

        // The first entry whose chanceOfJackpot exceeds the roll wins, so array order matters.
        // With thresholds 10 and 40, a roll of 25 picks the second entry. A roll past every
        // threshold pays a multiplier of 1.
        foreach (JackpotData jackpotData in jackpotDataArray)
        {
            if (randomValue < jackpotData.chanceOfJackpot)
            {
                return jackpotData.jackpotMultiplier;
            }
        }

        return 1f;
    }
}
