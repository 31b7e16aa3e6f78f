/*
 * Drives the in-game heads-up display: the score text, enemy indicator cleanup, pooled score,
 * critical and ticker popups, the battery gauge and the power-up bar. Popups come from three
 * RecycleStack pools that Start builds, so no spawn or recycle call may happen before Start has
 * run. UpdateBatteryFIll picks a gauge colour from the charge level, then calls
 * UpdateBatteryFillColour, which replaces that colour while certain power-ups are active. The
 * fields velocity and powerupVelocity carry SmoothDamp state between calls, so each gauge eases
 * toward its target instead of jumping.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_HUD : MonoBehaviour
{
    [Header("Text Hookup")]
    //Self explanatory
    [SerializeField]
    Text scoreText = null;

    [Header("Enemy Indicators Parent")]
    public GameObject enemyIndicatorPrefab;
    public Transform indicatorsParent;

    [Header("Score Popups")]
    [SerializeField]
    Transform scorepopupParent = null;
    [SerializeField]
    Transform criticalpopupParent = null;
    [SerializeField]
    GameObject scorePopup = null;
    [SerializeField]
    GameObject criticalPopup = null;
    [SerializeField]
    GameObject tickerPopup = null;
    /// <summary>
    /// Each popup kind has its own pool. Score and ticker popups share scorepopupParent but are
    /// pooled separately, so each object must go back through the Recycle method of the pool it
    /// came from.
    /// </summary>
    RecycleStack scorePopupStack;
    RecycleStack criticalPopupStack;
    RecycleStack tickerPopupStack;

    [Header("Battery")]
    [SerializeField]
    Image batteryVignette = null;
    [SerializeField]
    Image batteryDarkenator = null;
    [SerializeField]
    Image fillAmount = null;
    [SerializeField]
    Animator batteryAnimator = null;
    [SerializeField]
    Animator batteryClickAnimator = null;
    [SerializeField]
    Color batteryFullColour = new Color();
    [SerializeField]
    Color batteryMidColour = new Color();
    [SerializeField]
    Color batteryEmptyColour = new Color();
    [SerializeField]
    GameObject subscriptionBattery = null;

    /// <summary>
    /// SmoothDamp state for the battery fill. It must persist between calls for the damping to
    /// work, which is why it is a field and not a local.
    /// </summary>
    float velocity;
    float powerupVelocity;
    /// <summary>
    /// Colour last chosen for the battery fill. UpdateBatteryFIll sets it from the charge band, and
    /// UpdateBatteryFillColour may overwrite it with a power-up colour.
    /// </summary>
    public Color currentColour;

    [Header("Power up")]
    [SerializeField]
    Image powerupFill = null;
    [SerializeField]
    GameObject powerupPFX = null;
    [SerializeField]
    GameObject powerupBar = null;
    [SerializeField]
    GameObject powerupCoin = null;
    [SerializeField]
    GameObject powerupSupercharge = null;
    [SerializeField]
    GameObject powerupScore = null;

    /// <summary>
    /// Latch that makes the low-battery warning sound play once per drop below 0.35. It is re-armed
    /// only after the charge returns to 0.35 or above.
    /// </summary>
    bool playedLowBatteryAudio;
    /// <summary>
    /// Filled in Start with the hash of "LowBattery", so SetBool gets an int and the string is not
    /// hashed on every update.
    /// </summary>
    int batteryLowHash;

    public List<GameObject> activeIndicators = new List<GameObject>();


    private void Start()
    {
        scorePopupStack = new RecycleStack();

        // Asks the pool for 15 instances up front and parents each one under its container.
        // Passing false keeps the prefab's local layout instead of its world position.
        for(int i = 0; i < 15; i++)
        {
            GameObject popup = scorePopupStack.RetrieveOrCreate(scorePopup, false);
            popup.transform.SetParent(scorepopupParent, false);
        }

        criticalPopupStack = new RecycleStack();

        for (int i = 0; i < 15; i++)
        {
            GameObject popup = criticalPopupStack.RetrieveOrCreate(criticalPopup, false);
            popup.transform.SetParent(criticalpopupParent, false);
        }

        // Hands every prewarmed child back to its pool, so the first spawns during play reuse
        // these instances. The ticker pool is created empty and gets no prewarm.
        ClearPopups();

        tickerPopupStack = new RecycleStack();

        batteryLowHash = Animator.StringToHash("LowBattery");
    }

    private void OnEnable()
    {
        // Each time the HUD is enabled, the vignette is reset to transparent and the subscription
        // battery is shown or hidden to match the current subscription.
        SetVignetteClear();
        CheckForSubscription();
    }

    public void CheckForSubscription()
    {
        if (GameManager.IsSubscriptionActive)
        {
            subscriptionBattery.SetActive(true);
        }
        else
        {
            subscriptionBattery.SetActive(false);
        }
    }

    public void UpdateScoreText()
    {
        scoreText.text = GameManager.Instance.CurrentScore.ToString() + "m";
    }

    public void DeleteIndicatorUI()
    {
        // Walks the list backwards, destroying each indicator. Unity defers Destroy to the end of
        // the frame, and the list is then emptied so no references to destroyed objects remain.
        for (int i = activeIndicators.Count - 1; i > -1; i--)
        {
            Destroy(activeIndicators[i].gameObject);
        }

        activeIndicators.Clear();

        ClearPopups();
    }

    public void ClearPopups()
    {
        // Returns the children of the score container to the score pool and the children of the
        // critical container to the critical pool.
        int childCount = scorepopupParent.childCount;

        for (int i = 0; i < childCount; i++)
        {
            RecycleScorePopup(scorepopupParent.GetChild(i).gameObject);
        }

        childCount = criticalpopupParent.childCount;

        for (int i = 0; i < childCount; i++)
        {
            RecycleCriticalPopup(criticalpopupParent.GetChild(i).gameObject);
        }
    }

    public void UpdateBatteryFIll(float _amount, bool _override = false)
    {
        // With _override, the value goes straight to the fill, and smoothing, colour, audio and
        // animator updates are all skipped.
        if(_override)
        {
            fillAmount.fillAmount = _amount;
            return;
        }

        //Convert torch time remaining into a 0-1 value
        float remainingPercent = Mathf.Lerp(0, 1, _amount);
        // Mathf.Lerp clamps its third argument into 0-1, so 1.3 becomes 1 and -0.2 becomes 0.
        // SmoothDamp then eases the displayed fill toward that value over about 0.1 seconds.
        fillAmount.fillAmount = Mathf.SmoothDamp(fillAmount.fillAmount, remainingPercent, ref velocity, 0.1f);

        //Lerp colours of gauge depending on its remaining time
        if(_amount > 0.5f)
        {
            // Upper band: an amount of 0.75 gives (0.75 - 0.5) / 0.5 = 0.5, halfway from the mid
            // colour to the full colour. An amount of 1.0 gives the full colour.
            float colorPercent = Mathf.Lerp(0, 1, (_amount - 0.5f) / 0.5f);
            currentColour = Color.Lerp(batteryMidColour, batteryFullColour, colorPercent);
        }
        else if(_amount <= 0.5f && _amount > 0.25f)
        {
            // Middle band: an amount of 0.375 gives (0.375 - 0.25) / 0.25 = 0.5, halfway from the
            // empty colour to the mid colour.
            float colorPercent = Mathf.Lerp(0, 1, (_amount - 0.25f) / 0.25f);
            currentColour = Color.Lerp(batteryEmptyColour, batteryMidColour, colorPercent);
        }
        else if (_amount <= 0.25f)
        {
            // At or below a quarter, the gauge stays at the empty colour.
            currentColour = batteryEmptyColour;
        }

        // The warning sound fires once when the charge crosses below 0.35. Later calls below that
        // line stay silent until a value of 0.35 or more clears the latch.
        if(_amount < 0.35f && !playedLowBatteryAudio)
        {
            AudioController.Play("Torch_Warning");
            playedLowBatteryAudio = true;
        }
        else if(_amount >= 0.35f)
        {
            playedLowBatteryAudio = false;
        }

        // The LowBattery animator flag follows the same 0.35 line on every call, with no latch.
        if(_amount < 0.35f)
        {
            batteryAnimator.SetBool(batteryLowHash, true);
        }
        else
        {
            batteryAnimator.SetBool(batteryLowHash, false);
        }

        // Runs after the band colour is chosen, so an active power-up colour takes precedence over
        // it.
        UpdateBatteryFillColour();

        fillAmount.color = currentColour;
    }

    public void SetVignetteClear()
    {
        batteryVignette.color = Color.clear;
    }

    public void SetVignetteFull()
    {
        batteryVignette.color = Color.black;
    }

    void PlayLowBatteryHaptic()
    {
        if(!Application.isEditor && !GameManager.hapticsOff)
            MoreMountains.NiceVibrations.MMVibrationManager.Haptic(MoreMountains.NiceVibrations.HapticTypes.Warning);
    }

    /// <summary>
    /// Used for battery power ups
    /// </summary>
    /// <param name="_newState"></param>
    public void SetTorchDarkenator(bool _newState)
    {
        batteryDarkenator.gameObject.SetActive(_newState);
    }

    public void UpdateBatteryFillColour()
    {
        // Only CoinFrenzy, SuperCharge and SuperScore replace the colour. Any other value leaves
        // the charge-band colour from UpdateBatteryFIll in place.
        switch (PowerupManager.Instance.currentActivePowerup)
        {
            case PowerUpType.CoinFrenzy:
                currentColour = DesignManager.Instance.coinColour;
                break;
            case PowerUpType.SuperCharge:
                currentColour = DesignManager.Instance.powerColour;
                break;
            case PowerUpType.SuperScore:
                currentColour = DesignManager.Instance.scoreColour;
                break;
        }

        //Reset alpha of colour to full
        currentColour.a = 255;

        fillAmount.color = currentColour;
    }

    public void TurnOnPowerUp(PowerUpType _type)
    {
        // Shows only the icon that matches _type and refills the power-up bar to 1.
        // UpdatePowerUpTimer then eases the bar down from there.
        batteryAnimator.SetBool("Powerup", true);
        powerupCoin.SetActive(_type == PowerUpType.CoinFrenzy);
        powerupSupercharge.SetActive(_type == PowerUpType.SuperCharge);
        powerupScore.SetActive(_type == PowerUpType.SuperScore);
        powerupPFX.SetActive(true);
        powerupBar.SetActive(true);
        powerupFill.fillAmount = 1f;
    }

    public void TurnOffPowerup()
    {
        // Hides every power-up element. The bar fill is left as it is and is reset on the next
        // TurnOnPowerUp.
        batteryAnimator.SetBool("Powerup", false);
        powerupCoin.SetActive(false);
        powerupSupercharge.SetActive(false);
        powerupScore.SetActive(false);
        powerupPFX.SetActive(false);
        powerupBar.SetActive(false);
    }

    public void UpdatePowerUpTimer(float _amount)
    {
        // Uses the same clamp-then-SmoothDamp scheme as the battery fill, with its own velocity
        // field so the two gauges do not disturb each other's damping.
        float remainingPercent = Mathf.Lerp(0, 1, _amount);
        powerupFill.fillAmount = Mathf.SmoothDamp(powerupFill.fillAmount, remainingPercent, ref powerupVelocity, 0.1f);
    }

    public void SetBatteryTrigger(string _trigger)
    {
        batteryAnimator.SetTrigger(_trigger);
    }

    public void ClickBattery()
    {
        // Restarts the Click state on layer 0 from normalized time 0, so repeated clicks replay
        // the animation from the beginning.
        batteryClickAnimator.Play("Click", 0, 0);
        batteryAnimator.SetTrigger("TorchOn");
    }

    public ScorePopup SpawnTextPopup(Vector2 _enemyPos, int _score, Color _colour)
    {
        // Takes a pooled score popup, re-parents it, then sets its position, score text and
        // colour. The caller receives the ScorePopup component.
        GameObject popup = scorePopupStack.RetrieveOrCreate(scorePopup, true);
        popup.transform.SetParent(scorepopupParent, false);
        ScorePopup textPopup = popup.GetComponent<ScorePopup>();
        textPopup.SetPosition(_enemyPos);
        textPopup.SetText(_score, _colour);
        textPopup.SetCritical(false);

        return textPopup;
    }

    public ScorePopup SpawnTickerPopup(Vector2 _enemyPos, int _score)
    {
        // Ticker popups come from their own pool but sit under the score container. No text is set
        // here, so the caller fills the returned ScorePopup.
        GameObject popup = tickerPopupStack.RetrieveOrCreate(tickerPopup, true);
        popup.transform.SetParent(scorepopupParent, false);
        ScorePopup textPopup = popup.GetComponent<ScorePopup>();
        textPopup.SetPosition(_enemyPos);
        textPopup.SetCritical(false);
        return textPopup;
    }

    public void SpawnTextPopup(Vector2 _enemyPos, string _text, Color _colour, bool _powerUp = false, bool _coins = false)
    {
        GameObject popup = scorePopupStack.RetrieveOrCreate(scorePopup, true);
        popup.transform.SetParent(scorepopupParent, false);
        ScorePopup textPopup = popup.GetComponent<ScorePopup>();
        textPopup.SetPosition(_enemyPos);
        textPopup.SetText(_text, _colour);
        textPopup.SetCritical(false);

        // _powerUp takes precedence: when both flags are true, only the Powerup animation plays.
        if(_powerUp)
        {
            textPopup.PlayAnimation("Powerup");
        }
        else if(_coins)
        {
            textPopup.PlayAnimation("Coins");
        }
    }

    public void ShowCriticalPopup(Vector2 _enemyPos)
    {
        // Critical popups get no text; only their position and the critical flag are set.
        GameObject popup = criticalPopupStack.RetrieveOrCreate(criticalPopup, true);
        popup.transform.SetParent(criticalpopupParent, false);
        ScorePopup critPopup = popup.GetComponent<ScorePopup>();
        critPopup.SetPosition(_enemyPos);
        critPopup.SetCritical(true);
    }

    public void RecycleScorePopup(GameObject _obj)
    {
        scorePopupStack.Recycle(_obj);
    }

    public void RecycleCriticalPopup(GameObject _obj)
    {
        criticalPopupStack.Recycle(_obj);
    }

    public void RecycleTickerPopup(GameObject _obj)
    {
        tickerPopupStack.Recycle(_obj);
    }
}
