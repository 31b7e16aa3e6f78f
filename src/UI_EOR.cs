/*
 * Drives the end-of-round screen. When enabled, it refreshes subscription status, animates the
 * jackpot bar, polls for rewarded ads, shows the coins earned, adapts to the minigame and duel
 * state, and decides whether to offer the share reward. CollectCoins first waits for the
 * cross-promo icon to close, then pays out at most once per showing, either plain or after a
 * rewarded ad. When the saved jackpot count reaches the design threshold, the jackpot button
 * replaces the double-coins button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Keiwando.BigInteger;
using UnityEngine.Events;
using System;

public class UI_EOR : MonoBehaviour
{
    [Header("Jackpot")]
    [SerializeField] private Slider jackpotFill;
    [SerializeField] private Animator jackpotAnimator;
    [SerializeField] private GameObject doubleBtnContainer;
    [SerializeField] private GameObject jackpotBtnContainer;
    [SerializeField] private ParticleSystem collectCoinPFX;

    [Header("Ad Related Buttons")]
    [SerializeField] private Button doubleCoinsButton;
    [SerializeField] private Button jackpotButton;

    [Header("Text Hookups")]
    [SerializeField] private Text youEarnedText;
    [SerializeField] private Text claimText;
    [SerializeField] private Text tripleText, titleText;

    [Header("Subscription Hookups")]
    [SerializeField] private GameObject subscriptionContainer;
    [SerializeField] private Text subscriptionCurrencyText;

    [Header("Minigame Hookup")]
    [SerializeField] private GameObject wavesContainer;
    [SerializeField] private GameObject distanceContainer;
    [SerializeField] private Text wavesClearedText;
    [SerializeField] private Text distanceTravelledText;

    [Header("Share Button")]
    [SerializeField] private GameObject shareButton;

    [SerializeField] private GameObject[] incentivizedShareContent;

    /// <summary>
    /// Blocks a second payout; it is reset each time the screen is enabled.
    /// </summary>
    private bool coinsCollected = false;

    BigInteger shareReward;
    private bool shareRewardReady = false;
    private bool subscribed = false;

    private void OnEnable()
    {
        // This must run before SetEORCoinValue, which reads subscribed.
        CheckForSubscription();
        UpdateJackpot();
        CheckForRewardedAd();
        coinsCollected = false;

        // CheckForMinigame may overwrite this title for boss battles.
        titleText.text = LocManager.instance.Get(161);

        SetEORCoinValue();
        bool challenged = CheckForMinigame();

        //Incentive share button
        if (DateTime.Now >= SaveData.GetIncentiveShareTime())
        {
            // The share reward is offered once the saved incentive time has passed. The amount is
            // computed here and held until ShareReward pays it.
            shareReward = Player.Instance.upgradeSystem.CalculateRewardForOwl();
            for (int i = 0; i < incentivizedShareContent.Length; i++)
            {
                incentivizedShareContent[i].SetActive(true);
            }
            shareRewardReady = true;
        }
        else
        {
            for (int i = 0; i < incentivizedShareContent.Length; i++)
            {
                incentivizedShareContent[i].SetActive(false);
            }
            shareRewardReady = false;
        }

        // The small cross-promo icon is skipped when the round was a duel score submission.
        if (!challenged)
        {
            CrossPromoPopUp.instance.ShowSmallIcon();
        }
    }

    public void CheckForSubscription()
    {
        subscribed = GameManager.IsSubscriptionActive;
    }

    public void ShareReward()
    {
        // shareRewardReady makes the payout single-use, and SetIncentiveShareTime sets when the
        // next offer becomes due.
        if (shareRewardReady)
        {
            CurrencyManager.AddCurrency(shareReward);
            PlayCollectPFX();

            for (int i = 0; i < incentivizedShareContent.Length; i++)
            {
                incentivizedShareContent[i].SetActive(false);
            }

            SaveData.SetIncentiveShareTime();
            shareRewardReady = false;
        }
    }

    public void SetEORCoinValue()
    {
        string coinText = GameManager.Instance.GetCurrencyForUI(GameManager.Instance.CoinsEarnedThisRound);
        youEarnedText.text =  coinText;
        claimText.text = coinText;
        // Labels the triple payout; for example, 40 coins earned shows as 120.
        tripleText.text = GameManager.Instance.GetCurrencyForUI(GameManager.Instance.CoinsEarnedThisRound * 3);
        if (subscriptionContainer != null)
        {
            if (subscribed)
            {
                subscriptionContainer.SetActive(true);
                if (subscriptionCurrencyText != null)
                {
                    // Shows half the round's earnings, unformatted; for example, 40 coins earned
                    // shows as 20.
                    subscriptionCurrencyText.text = "" + GameManager.Instance.CoinsEarnedThisRound / 2;
                }
            }
            else
            {
                subscriptionContainer.SetActive(false);
            }
        }
    }

    public bool CheckForMinigame()
    {
        // A round counts as a duel challenge when DuelsManager is in the SubmitScore start state,
        // and sharing is then hidden.
        bool challenged = DuelsManager.startState == DuelsManager.StartStates.SubmitScore;

        shareButton.SetActive(!challenged);

        wavesContainer.SetActive(MinigameManager.currentMinigame == MinigameType.BossBattle);
        distanceContainer.SetActive(MinigameManager.currentMinigame == MinigameType.Horde);

        // Both counters are written whatever the type, but only the current type's container is
        // visible.
        wavesClearedText.text = MinibossManager.wavesPassed.ToString();
        distanceTravelledText.text = GameManager.Instance.DistanceThisRound.ToString();

        if (MinigameManager.currentMinigame == MinigameType.BossBattle)
        {
            titleText.text = "WAVES BONUS";
        }
        else
        {
            titleText.text = LocManager.instance.Get(161);
        }

        return challenged;
    }

    public void RestartGame()
    {
        if (GameManager.awaitingAdPlay)
        {
            return;
        }
    
        GameManager.Instance.StartGame();
        PanelManager.Instance.SwitchToScreen(PanelID.EOR, PanelID.HUD);
    }

    public void ReturnToMenu()
    {
        GameManager.Instance.ReturnToMenu(PanelID.EOR, true);
    }

    private void CheckForRewardedAd()
    {
        bool canShowAd = AdManager.IncentivizedAdAvaialable();

        doubleCoinsButton.interactable = canShowAd;
        jackpotButton.interactable = canShowAd;
        doubleCoinsButton.GetComponent<Animator>().SetBool("Inactive", !canShowAd);
        jackpotButton.GetComponent<Animator>().SetBool("Inactive", !canShowAd);
        // With no ad available, it requests one and checks again by name every 2 seconds. Both
        // buttons stay disabled and flagged Inactive until an ad is ready.
        if (!canShowAd)
        {
            AdManager.RequestIncentivizedAd();
            Invoke("CheckForRewardedAd", 2f);
        }
    }

    public void CollectCoins(int _index)
    {
        if(CrossPromoPopUp.instance != null)
        {
            // The payout waits until the cross-promo icon is removed; with no popup instance, it
            // happens straight away.
            CrossPromoPopUp.instance.RemoveSmallIcon(() => CollectCoinsAfterIconClosed(_index));
        }
        else
        {
            CollectCoinsAfterIconClosed(_index);
        }
    }

    private void CollectCoinsAfterIconClosed(int _index)
    {
        if (coinsCollected)
            return;

        // Index 1 means the ad-backed collection; any other index collects the plain amount.
        bool collected = _index == 1;

        // Set the state of the ad to not waiting so we can shown an ad if the user is in the middle of a transition
        if (collected)
        {
            GameManager.previousAdWatchTime = System.DateTime.Now;
            GameManager.adWaiting = false;
        }

        GameManager.Instance.CollectCoins(collected);
        coinsCollected = true;
        AudioController.Play("UI_NewStage");
    }

    public void PlayAdForDouble()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("Reward_Type", "EOR Triple");
        AnalyticsManager.PayloadCustomEvent("rewarded_ad", parameters);

        if (CrossPromoPopUp.instance != null)
        {
            CrossPromoPopUp.instance.RemoveSmallIcon(() =>
            {
                // A successful ad collects with index 1, and the third callback collects with
                // index 0. A failure only logs, so the coins stay uncollected.
                AdManager.ShowVideoAd(() => CollectCoins(1), () => Debug.Log("Ad Failed"), () => CollectCoins(0));
            });
        }
        else
        {
            AdManager.ShowVideoAd(() => CollectCoins(1), () => Debug.Log("Ad Failed"), () => CollectCoins(0));
        }
    }

    public void PlayCollectPFX()
    {
        collectCoinPFX.Play();
    }

    public void OpenJackpot()
    {

            CrossPromoPopUp.instance.RemoveSmallIcon(() =>
            {
                // The jackpot popup is handed to PopupOrQueue only after the cross-promo icon
                // closes.
                PopupMessageBase.PopupInfo popupInfo = new PopupMessageBase.PopupInfo(LocIDs.None, null, LocIDs.None, LocIDs.None, PopupWindowContainer.PopupIDs.Jackpot, null, null, null);
                PopupWindowUI.instance.PopupOrQueue(popupInfo);
            });
    }

    private void UpdateJackpot()
    {
        float jackpotValue = SaveData.GetCurrentJackpot();

        // Unless the count equals the threshold, the bar animates from the previous step to the
        // current one. For example, with a threshold of 5 and a value of 3, it moves from 0.4 to
        // 0.6.
        if (jackpotValue != DesignManager.Instance.timeUntilJackpot)
            StartCoroutine(LerpJackpotBar(jackpotValue - 1, jackpotValue));
        else
            jackpotFill.value = 1;

        // At or above the threshold, the jackpot button replaces the double-coins button.
        bool matureAvaliable = jackpotValue >= DesignManager.Instance.timeUntilJackpot;
        doubleBtnContainer.SetActive(!matureAvaliable);
        jackpotBtnContainer.SetActive(matureAvaliable);
        jackpotAnimator.SetBool("Inactive", !matureAvaliable);
    }

    private IEnumerator LerpJackpotBar(float _previous, float _target)
    {
        // A value of 1 animates up from an empty bar rather than from a negative fraction.
        if (_previous <= 0)
        {
            _previous = 0;
        }

        float percentage = _previous / DesignManager.Instance.timeUntilJackpot;
        // Mathf.Lerp clamps its t to the range 0 to 1, so the fill is the fraction of the
        // threshold, capped at full.
        jackpotFill.value = Mathf.Lerp(0, 1, percentage);

        float previousVal = jackpotFill.value;

        float time = 1.5f;
        float timer = time;

        percentage = _target / DesignManager.Instance.timeUntilJackpot;
        float target = Mathf.Lerp(0, 1, percentage);

        // The loop counts down 1.5 seconds of frame time. On the last pass t goes slightly above
        // 1, Lerp clamps it, and the bar ends exactly on target.
        while (timer >= 0f)
        {
            timer -= Time.deltaTime;
            jackpotFill.value = Mathf.Lerp(previousVal, target, (time - timer) / time);

            yield return null;
        }
    }

    public void ResetJackpot()
    {
        jackpotFill.value = 0f;
        jackpotAnimator.SetBool("Inactive", true);
    }
}
