/*
 * Shows the coins earned while offline, held in the static lastOfflineCoins, and lets the player
 * claim them once, either as they are or tripled after a rewarded ad. Subscribers also see a
 * figure of 0.75 times the amount. On enable, the panel polls for a rewarded ad and reads the
 * subscription state before building the text. In the Menu state it also makes sure the main menu
 * is enabled behind it. Claiming adds the currency and closes the panel, and coinsCollected blocks
 * a second claim.
 */
using System.Collections.Generic;
using Keiwando.BigInteger;
using UnityEngine;
using UnityEngine.UI;

public class UI_OfflineCoins : MonoBehaviour
{
    [SerializeField]
    ParticleSystem collectCoinPFX = null;
    [SerializeField]
    Button doubleCoinsButton = null;
    [SerializeField]
    GameObject fairy = null;

    [Header("Text Hookups")]
    [SerializeField]
    Text youEarnedText = null;
    [SerializeField]
    Text claimText = null;
    [SerializeField]
    Text claimTripleText = null;

    [Header("Subscription Hookups")]
    [SerializeField]
    GameObject subscriptionContainer = null;
    [SerializeField]
    Text subscriptionCurrencyText = null;

    bool coinsCollected = false;
    /// <summary>
    /// Set outside this class; every value shown and awarded here is derived from it.
    /// </summary>
    public static BigInteger lastOfflineCoins;
    bool hasSubscription;

    void OnEnable()
    {
        CheckForRewardedAd();
        coinsCollected = false;

        CheckForSubscription();
        // Must follow CheckForSubscription, because SetCoinValues reads hasSubscription.
        SetCoinValues();

        if (GameManager.IsCurrentGameState(GameState.Menu))
        {
            // If the main menu was not showing, achievements and store are closed before the main
            // menu is enabled.
            if (!PanelManager.Instance.IsScreenEnabled(PanelID.MainMenu))
            {
                PanelManager.Instance.DisableScreen(PanelID.Achievements);
                PanelManager.Instance.DisableScreen(PanelID.Store);
            }
            PanelManager.Instance.EnableScreen(PanelID.MainMenu);
        }

        if (RemoteSettingsHandler.GetBool("Halloween", false))
        {
            fairy.SetActive(false);
        }
    }

    public void CheckForSubscription()
    {
        hasSubscription = GameManager.IsSubscriptionActive;
    }

    private void OnDisable()
    {
        // Stops the two-second ad polling that CheckForRewardedAd starts.
        CancelInvoke("CheckForRewardedAd");
        GameManager.Instance.ShowUpgradesFTUEIfNeccessary();
    }

    private void CheckForRewardedAd()
    {
        bool _adAvailable = AdManager.IncentivizedAdAvaialable();

        doubleCoinsButton.interactable = _adAvailable;
        doubleCoinsButton.GetComponent<Animator>().SetBool("Inactive", !_adAvailable);

        // With no ad available, this requests one and checks again in 2 seconds. It repeats until
        // an ad is available or the panel is disabled.
        if (!_adAvailable)
        {
            AdManager.RequestIncentivizedAd();
            Invoke("CheckForRewardedAd", 2f);
        }
    }

    public void CollectCoins(int _index)
    {
        if (coinsCollected)
            return;

        // Index 1 means the ad finished and triples the payout; any other index pays the base
        // amount.
        bool _adSuccesful = _index == 1;

        if (_adSuccesful)
        {
            GameManager.previousAdWatchTime = System.DateTime.Now;
            GameManager.adWaiting = false;
        }

        if (_adSuccesful)
            CurrencyManager.AddCurrency(lastOfflineCoins * 3);
        else
            CurrencyManager.AddCurrency(lastOfflineCoins);

        GameManager.awaitingAdPlay = true;
        coinsCollected = true;

        AudioController.Play("UI_NewStage");
        PanelManager.Instance.DisableScreen(PanelID.OfflineCoins);
    }

    public void PlayAdForDouble()
    {
        Dictionary<string, object> doublCoinsAdWatched = new Dictionary<string, object>
        {
            {"Reward_Type", "Offline Coins Triple"}
        };

        AnalyticsManager.PayloadCustomEvent("rewarded_ad", doublCoinsAdWatched);
        // Cancelling the ad still collects the base coins. A failed ad only logs, which leaves the
        // panel open.
        AdManager.ShowVideoAd(successCallback: () => { CollectCoins(1); }, failedToShowAdCallback: () => { Debug.Log("Ad Failed"); }, userCancelledAdCallBack: () => { CollectCoins(0); });
    }

    public void PlayCollectPFX()
    {
        collectCoinPFX.Play();
    }

    public void SetCoinValues()
    {
        string coinString = GameManager.Instance.GetCurrencyForUI(lastOfflineCoins);

        youEarnedText.text = coinString;
        claimText.text = coinString;

        claimTripleText.text = GameManager.Instance.GetCurrencyForUI(lastOfflineCoins * 3);

        if (subscriptionContainer != null)
        {
            if (hasSubscription)
            {
                subscriptionContainer.SetActive(true);

                if (subscriptionCurrencyText != null)
                {
                    // Example: 200 offline coins shows 200 to claim, 600 for triple and 150 here.
                    subscriptionCurrencyText.text = "" + GameManager.MultiplierBigIntByFloat(lastOfflineCoins, 0.75f);
                }
            }
            else
            {
                subscriptionContainer.SetActive(false);
            }
        }
    }
}
