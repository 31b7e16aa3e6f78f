/*
 * Drives the player avatar. In the InGame state it advances the node along z; in MiniBoss it walks
 * to the arena's standing point; in both states it runs the torch battery drain, cooldown and
 * recharge. Joystick input sets a target yaw that LateUpdate damps the loaded character art
 * toward. The same LateUpdate pass scales the torch beam by heading, updates score and distance,
 * and checks the current milestone. Trigger hits arrive through TriggerEntered to set up the
 * miniboss or change the fog, and Die records deaths and analytics before handing off to game
 * over.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.NiceVibrations;

/// <summary>
/// A serializable pair of values, shown once for each upgrade type in the inspector.
/// </summary>
[System.Serializable]
public class UpgradeInfo
{
    public float upgradeIncrement;
    public float maxUpgradeAmount;
}

public class Player : MonoBehaviour
{
    public static Player Instance = null;

    [Header("Player Node")]
    [SerializeField] private Transform playerNode;

    [Header("Art Hookup")]
    [SerializeField] Transform artContainer;
    [HideInInspector] public CharacterArt artParent;

    [Header("Kit Checker")]
    public GameObject kitChecker;

    [Header("Player Movement")]
    [Range(0f, 5f)]
    [SerializeField] float playerSpeed;
    [Header("Torch Values")]
    [SerializeField] float torchBurnMultiplier = 1f;

    public float TorchBurnMultiplier
    {
        // Multiplies the base value by the upgrade system's damage multiplier, read fresh on each
        // access.
        get { return torchBurnMultiplier * upgradeSystem.DamageMultiplier; }
    }
    

    public float torchTimer = 0.0f;
    public float torchCooldown;

    Torch torch;

    [Header("Player Upgrade Increments")]
    public float upgradesUntilMaxedCurve = 100;
    public UpgradeInfo damageUpgradeIncrement;
    public UpgradeInfo batteryLifeUpgradeIncrement;
    public UpgradeInfo batteryLengthUpgradeIncrement;
    public UpgradeInfo criticalUpgradeIncrement;
    public AnimationCurve incrementDecreaseOverTime;
    public AnimationCurve criticalDecreaseOverTime;

    [HideInInspector] public UpgradeSystem upgradeSystem;

    /// <summary>
    /// Static listeners fired from TurnTorchOff; ResetPlayer sets this to null, which drops every
    /// subscriber at once.
    /// </summary>
    public static Action TorchTurnedOff;

    [Header("Player Death Milestones (Analytics)")]
    [SerializeField] int[] playerDeathMilstones;

    [Header("God Mode")]
    public bool godMode = false;

    [HideInInspector] public bool calledForMiniboss;

    Quaternion targetRotation;

    Vector3 startPos;

    /// <summary>
    /// Set to 0.5 with an active subscription and 1 otherwise; it scales only the drain in
    /// TorchLogic, so a subscription doubles how long a full battery lasts.
    /// </summary>
    float subscriptionMultipier;

    /// <summary>
    /// Angular velocity kept between SmoothDampAngle calls in LateUpdate.
    /// </summary>
    float velocity = 0.0f;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void Start()
    {
        // These events are static and outlive this object, so each subscription here is matched by
        // a removal in OnDestroy.
        JoyStick.OnAxisChange += ChangeRotation;
        CustomSlider.OnTouchDown += TurnTorchOn;
        CustomSlider.OnTouchRelease += TurnTorchOff;

        // Must exist before ResetPlayer runs, because ResetPlayer reads BatteryLifeMultiplier to
        // fill the torch timer.
        upgradeSystem = new UpgradeSystem();
        ResetPlayer();

        godMode = false;

        CheckForSubscription();
    }

    private void OnDestroy()
    {
        JoyStick.OnAxisChange -= ChangeRotation;
        CustomSlider.OnTouchDown -= TurnTorchOn;
        CustomSlider.OnTouchRelease -= TurnTorchOff;
    }

    public void CheckForSubscription()
    {
        subscriptionMultipier = GameManager.IsSubscriptionActive ? 0.5f : 1f;
    }

    void Update()
    {
        switch (GameManager.currentGameState)
        {
            case GameState.Menu:
                break;
            case GameState.InGame:
                PlayerMovement();
                TorchLogic();
                break;
            case GameState.MiniBoss:
                BossBattleMovement();
                TorchLogic();
                break;
            case GameState.GameOver:
                break;
        }

        // This check runs in every game state, after the state switch.
        if (Input.GetKeyDown(KeyCode.G))
        {
            godMode = !godMode;
        }
    }

    private void LateUpdate()
    {
        if (artParent)
        {
            Vector3 rot = artParent.rotationNode.transform.localRotation.eulerAngles;
            // SmoothDampAngle takes the short way across the 0/360 seam; for example, 350 toward
            // 10 turns through 0 instead of back through 180.
            rot.y = Mathf.SmoothDampAngle(rot.y, targetRotation.eulerAngles.y, ref velocity, 0.03f);
            artParent.rotationNode.transform.localRotation = Quaternion.Euler(rot);
            ScaleTorch();
            CalculateScore();
            CheckForCheckpoint();
        }
    }

    void CalculateScore()
    {
        // The score is the whole-unit part of the node's z, so z 57.8 gives 57. The early return
        // means the game manager is told only when that integer changes.
        int score = Mathf.FloorToInt(GetNodePositon().z);

        if (score == GameManager.Instance.CurrentScore)
        {
            return;
        }

        GameManager.Instance.SetScore(score);
        // Distance is counted from where this round began, so a run started at z 500 that reaches
        // 620 reports 120.
        int distanceThisRound = score - (int)startPos.z;
        GameManager.Instance.SetDistanceThisRound(distanceThisRound);
    }

    void ScaleTorch()
    {
        // Scale the torch beam over the course of the turn.
        float angle = Vector3.Dot(Vector3.right, artParent.rotationNode.transform.forward);
        // The absolute dot product with world right equals |sin| of the yaw: 0 when facing
        // straight ahead, 1 when facing fully sideways.
        angle = angle < 0 ? -angle : angle;
        float minScale = DesignManager.Instance.minTorchScale;
        float maxScale = DesignManager.Instance.maxTorchScale * upgradeSystem.BatteryLengthMultiplier;

        if (PowerupManager.Instance.currentActivePowerup != PowerUpType.None)
        {
            maxScale *= DesignManager.Instance.maxTorchScalePowerup;
        }

        // Both branches replace the minimum read above. It becomes 1, or maxScale itself when
        // maxScale is 1 or less, so the lerp never runs from a larger value to a smaller one.
        if (maxScale <= 1)
        {
            minScale = maxScale;
        }
        else
        {
            minScale = 1;
        }

        // Example: maxScale 3 and a 30° yaw give angle 0.5 and a scale of Lerp(1, 3, 0.5) = 2;
        // facing straight ahead gives the full 3.
        float finalScale = Mathf.Lerp(minScale, maxScale, 1 - angle);

        artParent.SetTorchBeamScale(finalScale);
    }

    public void ResetPlayer(bool _isMinigame = false)
    {
        playerNode.localPosition = Vector3.zero;
        playerNode.localRotation = Quaternion.identity;
        startPos = Vector3.zero;

        CheckForSubscription();

        if (_isMinigame)
        {
        }
        else if (SaveData.GetCurrentMilestone() - 1 >= 0)
        {
            Vector3 pos = playerNode.localPosition;

            // A previous milestone exists when the saved index minus one is at least 0. The run
            // then starts at that milestone's target z if its data is available, or else 200 units
            // before the current milestone value (1000 gives 800). startPos keeps this value for
            // distance.
            pos.z = DataManager.MilestoneAvailable(SaveData.GetCurrentMilestone() - 1) ?
                DataManager.GetMilestoneData(SaveData.GetCurrentMilestone() - 1).milestoneTarget :
                SaveData.GetCurrentMilestoneValue() - 200;

            playerNode.localPosition = pos;
            startPos = pos;
        }

        if (artParent)
        {
            artParent.rotationNode.transform.localRotation = Quaternion.identity;
        }

        // Syncing the target to the node's reset rotation stops LateUpdate from turning the art
        // back toward an old heading.
        targetRotation = playerNode.localRotation;

        // Fills the battery: torchOnTime times the battery-life upgrade multiplier.
        torchTimer = DesignManager.Instance.torchOnTime * upgradeSystem.BatteryLifeMultiplier;

        // Listeners are cleared before the torch is switched off, so the off call on the next line
        // fires none of them.
        TorchTurnedOff = null;
        TurnTorchOff();
        AudioController.Stop("Torch_Beam_Idle");

        kitChecker.transform.localPosition = new Vector3(0, 0, 30);

        if (artParent)
        {
            artParent.PlayAnim(artParent.animator, "Walking");
        }
    }

    void PlayerMovement()
    {
        Vector3 pos = playerNode.localPosition;

        // Forward movement does not depend on frame rate; at playerSpeed 2 the node moves 2 units
        // per second.
        pos.z += Time.deltaTime * playerSpeed;

        playerNode.localPosition = pos;
    }

    void BossBattleMovement()
    {
        Vector3 pos = playerNode.localPosition;

        if (!EnvKitSpawner.Instance.playerStandingPos)
        {
            // Throws on every frame until a standing point exists; TriggerEntered sets it before
            // switching to MiniBoss.
            throw new UnityException("Theres no player target in the graveyard kit");
        }

        // The walk stops within 0.5 units of the standing point; until the miniboss fight has
        // started, calledForMiniboss is cleared on each such frame.
        if (EnvKitSpawner.Instance.playerStandingPos.position.z - GetNodePositon().z <= 0.5f)//stop when close to end position
        {
            if(MinibossManager.Instance.fightStarted == false)
            {
                calledForMiniboss = false;
            }
            return;
            
        }

        // MoveTowards never overshoots, so the node settles on the standing z.
        pos.z = Mathf.MoveTowards(pos.z, EnvKitSpawner.Instance.playerStandingPos.position.z, Time.deltaTime * playerSpeed);

        playerNode.localPosition = pos;
    }

    //Position stuff 
    public Vector3 GetNodePositon()
    {
        return playerNode.localPosition;
    }

    public Transform GetNodeTransform()
    {
        return playerNode.transform;
    }

    void ChangeRotation(Vector2 _rot)
    {
        // Zero input keeps the previous heading instead of snapping to a default yaw.
        if (_rot == Vector2.zero) return;

        // Converts stick direction to yaw with stick-up as 0°: (0,1) gives -90+90 = 0°, and (1,0)
        // gives 90°, so pushing right turns the player right.
        targetRotation = Quaternion.Euler(0.0f, -(Mathf.Atan2(_rot.y, _rot.x) * Mathf.Rad2Deg) + 90, 0.0f);
    }

    public void RotateConstant(float _value)
    {
        targetRotation = Quaternion.Euler(0.0f, targetRotation.eulerAngles.y + _value, 0.0f);
    }

    public void LoadBody(string _currentChar)
    {
        // Loading is skipped while art already exists, so RemoveBody must run first to swap
        // characters.
        if (artParent) return;

        CharacterLoaderScriptable charArt = DataManager.characterData[_currentChar];

        GameObject parent = Instantiate(charArt.artObj.gameObject);
        // Passing false keeps the prefab's local offsets relative to artContainer instead of
        // preserving its world pose.
        parent.transform.SetParent(artContainer, false);

        artParent = parent.GetComponent<CharacterArt>();
        artParent.PlayAnim(artParent.animator, "Walking");

        // The torch is cached from the new art so GetTorch can return it without searching again.
        torch = artParent.GetComponentInChildren<Torch>();

        artParent.SetTorchColours(DataManager.torchData[SaveData.GetCurrentTorchString()]);
    }

    public void RemoveBody()
    {
        if (artParent == null) return;

        Destroy(artParent.gameObject);
        artParent = null;
    }

    public Torch GetTorch()
    {
        return this.torch;
    }

    public float GetSpeed()
    {
        return playerSpeed;
    }

    #region Die
    /// <summary>
    /// With god mode on, the whole death is skipped, including the game-over call.
    /// </summary>
    public void Die(Enemy _killer)
    {
        //god mode
        if (godMode)
        {
            return;
        }

        calledForMiniboss = false;

        if (artParent)
        {
            artParent.animator.Play("Death", 0, 0);
        }

        AudioController.Play("Death");
        AudioController.Stop("Torch_Beam_Idle");

        //keep track of our deaths
        int deathCount = SaveData.GetTotalDeathCount() + 1;
        // The total death count is saved before the milestone check, so the check uses this death.
        SaveData.SetPlayerDeathCount(deathCount);

        UAManager.DeathMilstones();

        // check milestones
        int milestoneIndex = SaveData.GetPlayerDeathMilestone();

        //is the player on a death milestoine
        if (milestoneIndex < playerDeathMilstones.Length && deathCount >= playerDeathMilstones[milestoneIndex])
        {
            // At most one milestone is passed per death. With thresholds [5, 20] and saved index
            // 0, the fifth death sends "5" and moves the index to 1, and the next event waits for
            // death 20.
            var milestoneEvent = new Dictionary<string, object>
            {
                { "Death Milestone", playerDeathMilstones[milestoneIndex].ToString() }
            };

            AnalyticsManager.PayloadCustomEvent("Player Death Milestone", milestoneEvent);
            SaveData.SetPlayerDeathMilestoneIndex(milestoneIndex + 1);
        }

        // Game over is the last step, after audio, animation and analytics have been handled.
        GameManager.Instance.GameOver(_killer);
    }
    #endregion

    #region Torch
    void TorchLogic()
    {
        // Nothing runs until a character body has been loaded.
        if (artParent == null) return;

        if (artParent.TorchOn)
        {
            float amount = 0.0f;
            float torchTime = DesignManager.Instance.torchOnTime * upgradeSystem.BatteryLifeMultiplier;
            
            // While any powerup is active, the battery is held full and shown that way, and the
            // method returns before any drain.
            if (PowerupManager.Instance.currentActivePowerup != PowerUpType.None)
            {
                torchTimer = torchTime;

                amount = torchTimer / torchTime;

                artParent.SetTorchFloatAmount(amount);

                UIManager.UI_HUD.UpdateBatteryFIll(amount, true);
                UIManager.UI_HUD.SetVignetteClear();

                return;
            }

            // Example: torchOnTime 10 with multiplier 1 drains in 10 seconds, or in 20 seconds
            // with a subscription's 0.5.
            torchTimer -= Time.deltaTime * subscriptionMultipier;
            if (torchTimer <= 0)
            {
                // An empty battery forces the torch off and starts the separate cooldown for a
                // dead torch.
                TurnTorchOff();
                torchCooldown = DesignManager.Instance.torchCooldownWhenDead;

                AudioController.Play("Torch_Out");
                AudioController.Stop("Torch_Dead");
            }

            amount = torchTimer / torchTime;

            artParent.SetTorchFloatAmount(amount);
            UIManager.UI_HUD.UpdateBatteryFIll(amount, false);
        }
        else
        {
            // After a forced switch-off, recharging waits until the cooldown has counted below
            // zero.
            if (torchCooldown >= 0)
            {
                torchCooldown -= Time.deltaTime;
            }
            else
            {
                float torchTime = DesignManager.Instance.torchOnTime * upgradeSystem.BatteryLifeMultiplier;

                torchTimer += Time.deltaTime * DesignManager.Instance.torchRechargeRate;
                float amount = torchTimer / torchTime;

                artParent.SetTorchFloatAmount(amount);

                UIManager.UI_HUD.UpdateBatteryFIll(amount, false);

                // The timer is capped at a full battery after this frame's fill amount has been
                // shown.
                if (torchTimer >= torchTime)
                {
                    torchTimer = torchTime;
                }
            }
        }

        if (PowerupManager.Instance.currentActivePowerup != PowerUpType.None)
        {
            artParent.characterHighlight.SetActive(true);
        }
    }

    public void TurnTorchOn()
    {
        if (GameManager.IsCurrentGameState(GameState.InGame, GameState.MiniBoss))
        {
            // A torch still in cooldown does not turn on, but the upgrade menu check below runs
            // either way.
            if (torchCooldown <= 0)
            {
                // Haptics are sent only in device builds and only when the player has not turned
                // them off.
                if (!Application.isEditor)
                {
                    if (!GameManager.hapticsOff)
                    {
                        MMVibrationManager.Haptic(HapticTypes.LightImpact);
                    }
                }

                artParent.ToggleBeamState(true);
                UIManager.UI_HUD.ClickBattery();

                AudioController.Play("Torch_On");
                AudioController.Play("Torch_Beam_Idle");
            }

            if (UIManager.UI_Upgrades.menuActive == true) UIManager.UI_Upgrades.ToggleUpgradeMenu(false);
        }
    }

    public void TurnTorchOff()
    {
        if (artParent)
        {
            artParent.ToggleBeamState(false);

            if (TorchTurnedOff != null)
            {
                TorchTurnedOff();
            }

            AudioController.Play("Torch_Off");
            AudioController.Stop("Torch_Beam_Idle");
        }
    }
    #endregion

    #region Mini Boss
    void TriggerMinibossSequence()
    {
        GameManager.Instance.SetGameState(GameState.MiniBoss);
    }
    #endregion

    #region Checkpoints

    private void CheckForCheckpoint()
    {
        // This is positive while the node is short of the current milestone. Once the node reaches
        // or passes it, the difficulty check runs on every LateUpdate while that stays true.
        float distanceToMilestone = (SaveData.GetCurrentMilestoneValue() - GetNodePositon().z);

        if (distanceToMilestone <= 0)
        {
            CheckpointManager.Instance.CheckForDifficultyIncrease();
        }
    }

    public void TriggerEntered(Collider other)
    {
        //mini boss time
        if (other.CompareTag("Graveyard"))
        {
            // The standing point is set before the state switch because BossBattleMovement, which
            // runs from the next Update in MiniBoss, throws without it.
            Kit kit = other.GetComponentInParent<Kit>();
            EnvKitSpawner.Instance.currentKit = kit;
            EnvKitSpawner.Instance.playerStandingPos = kit.playerStandingPos;
            TriggerMinibossSequence();
            calledForMiniboss = true;

            ObsKitSpawner.Instance.ClearAllKits();
            EnemyManager.Instance.ClearOutOfRangeEnemies();
            CameraRig.Instance.GoToBossPos();
            EnemyManager.Instance.RemoveEnemiesForBoss();
            PowerupManager.Instance.ClearActiveItemsForBoss();
            MinibossManager.Instance.StartMiniboss();
        }
        else if (other.CompareTag("TransitionTrigger"))
        {
            EnvironmentType type = other.GetComponentInParent<Kit>().type;
            GameManager.Instance.ChangeFogColour(type);

            // A transition into the graveyard environment raises the flag before the graveyard
            // trigger itself is hit.
            if (type == EnvironmentType.Graveyard)
            {
                calledForMiniboss = true;
            }
        }
    }
    #endregion

    #region Misc
    public float CalculateIncrementsTotal(int _incrementAmount, float _baseIncrement, bool _isCritical = false)
    {
        float total = 0;

        for (int i = 0; i < _incrementAmount; i++)
        {
            // This is float division, giving progress 0, 0.01, 0.02 and so on when
            // upgradesUntilMaxedCurve is 100.
            float value = (i / upgradesUntilMaxedCurve);

            //don't let the progress go over 1 as that'll cause the curve to start evaluating wrong
            if (value >= 1)
            {
                value = 1;
            }

            // Each step is the base increment scaled by the chosen curve at that progress, rounded
            // to three decimals before it is added; base 0.5 with a curve value of 0.8 adds 0.4. A
            // count of zero or less returns 0.
            double roundedValue = Mathf.Lerp(0, _baseIncrement, _isCritical ? criticalDecreaseOverTime.Evaluate(value) : incrementDecreaseOverTime.Evaluate(value));
            roundedValue = System.Math.Round(roundedValue, 3);

            total += (float)roundedValue;
        }

        return total;
    }
    #endregion
}
