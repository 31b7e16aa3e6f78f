/*
 * Runs one enemy as a state machine of Spawning, Roaming, Chasing, Stunned, Recovery and Dying. A
 * caller must run Init once, then UpdateEnemy each frame. Movement writes the position and
 * rotation fields, and they are applied to the transform once at the end of each update. The
 * torch's trigger collider stuns the enemy, and while stunned it burns down deathTimer until Die
 * pays any coins, plays effects and enters Dying. Leaving the beam, or the torch switching off,
 * starts Recovery, where the enemy keeps burning briefly and then chases again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Keiwando.BigInteger;
using MoreMountains.NiceVibrations;

public class Enemy : MonoBehaviour
{
    [Header("Enemy Stats")]
    [SerializeField] public EnemyStats enemyStats;

    /// <summary>
    /// Seconds of torch exposure needed to kill. Below the instant-kill distance, outside a
    /// minigame, it is 0.01, so any hit kills almost at once. In a minigame the stat is scaled by
    /// that minigame's difficulty, and otherwise by the global multiplier; e.g. timeToDeath 2 ×
    /// multiplier 1.5 = 3 seconds.
    /// </summary>
    public float TimeToDeath
    {
        get
        {
            if (GameManager.Instance.CurrentScore < EnemyManager.Instance.enemyInstantKillDistance && !MinigameManager.minigameActive)
            {
                return 0.01f;
            }
            else if (MinigameManager.minigameActive)
            {
                return enemyStats.timeToDeath * EnemyManager.Instance.CalculateMinigameEnemyDifficulty(MinigameManager
                    .currentMinigameData.distanceOfDifficulty);
            }
            else
            {
                return enemyStats.timeToDeath * EnemyManager.Instance.globalEnemyDifficultyMultiplier;
            }
        }
    }

    [Header("Art Parent")]
    [SerializeField] protected Transform artContainer;

    [Header("PFX Related")] 
    public Transform pfxPivot;
    [SerializeField] protected GameObject highlightedPFX;
    [SerializeField] protected GameObject deathPFX;
    [SerializeField] protected GameObject spawnPFX;
    public GameObject minibossSpawnedPFX;

    [Header("Art Related")]
    [SerializeField] protected Transform scorePopupPos;
    /// <summary>
    /// Tinted each frame by SetEnemyColour. CheckForIndicator reads the first entry's visibility,
    /// so the array needs at least one renderer.
    /// </summary>
    [SerializeField] private MeshRenderer[] tintableMeshes;
    [SerializeField] private GameObject[] turnOffWhenSpotted;
    [SerializeField] private GameObject[] turnOnWhenSpotted;
    [SerializeField] private Color defaultColor;
    /// <summary>
    /// One material per tintable mesh; its _LerpValue drives the burned look and is set in
    /// ToggleStunnedState and LerpTintableMeshes.
    /// </summary>
    private Material[] tintableMats; 
    /// <summary>
    /// Per-renderer property blocks that hold the current _Color, so each frame's tint eases on
    /// from the previous frame's value.
    /// </summary>
    private MaterialPropertyBlock[] propertyBlocks;

    [Header("Audio")]
    [SerializeField] protected string deathAudioString = "Death_Generic";
    [SerializeField] protected string deathVOAudioString = "Enemy_VO_Death";
    [SerializeField] protected string groundSpawnAudio;
    [SerializeField] protected string chargeAudio;
    [SerializeField] protected string hitAudio;

    private Transform transform;
    /// <summary>
    /// Movement methods change these fields, and UpdateEnemy writes them to the transform in one
    /// call at the end.
    /// </summary>
    [HideInInspector] public Vector3 position;
    [HideInInspector] public Quaternion rotation;
    protected EnemyState currentEnemyState;
    protected float movementSpeed;
    protected float currentSpeed;
    protected float rotationSpeed;
    public float speedLerpScale;
    public float rotationLerpSpeed;
    protected bool overrideSpeed;
    private ScorePopup healthTicker;

    /// <summary>
    /// Remaining burn time before death; refilled from TimeToDeath in Init and when Recovery
    /// completes.
    /// </summary>
    protected float deathTimer;
    protected float recoveryTimer;
    protected Animator animator;
    protected ParticleSystem activeBurnSystem;

    protected bool isSpawning;


    protected GameObject currentIndicator;
    public OBSKit kitSpawnedIn;

    /// <summary>
    /// Eased toward EnemyManager.currentMulitpler; scales roaming and chasing speed, the push-back
    /// rate and how fast the turning speed settles.
    /// </summary>
    public float speedMultipler = 1;

    protected float velocity;
    protected float stunnedVelocity;

    /// <summary>
    /// A subclass sets these before calling base Die to suppress the light haptic (hapticPlayed) or
    /// the death popup (textShown).
    /// </summary>
    protected bool hapticPlayed;
    protected bool textShown;
    protected bool addedToBossFight;

    /// <summary>
    /// Set at the start of Die so UpdateEnemy stops at once.
    /// </summary>
    private bool enemyIsDead;

    /// <summary>
    /// Marks an exploding enemy that is already running its radius kill, so chained explosions skip
    /// it.
    /// </summary>
    [HideInInspector]
    public bool checkingRadius;

    public EnemyType type;

    //PUBLIC
    public virtual void Init()
    {
        // Caches the transform and animator, creates this enemy's HUD indicator, and builds the
        // per-mesh tint state that SetEnemyColour and ToggleStunnedState index.
        transform = GetComponent<Transform>();
        recoveryTimer = enemyStats.burningTime;
        rotationSpeed = enemyStats.rotationSpeed;
        deathTimer = TimeToDeath;

        if (!animator)
        {
            animator = GetComponent<Animator>();
        }

        SpawnIndicator();
        addedToBossFight = false;
        enemyIsDead = false;
        propertyBlocks = new MaterialPropertyBlock[tintableMeshes.Length];
        tintableMats = new Material[tintableMeshes.Length];

        // Each mesh gets one material slot, which the inner loop fills with the last entry of its
        // material list, and a property block seeded from the renderer.
        for (int x = 0; x < tintableMeshes.Length; x++)
        {
            for (int y = tintableMeshes[x].materials.Length,  z = 0; z < y; z++)
            {
                tintableMats[x] = tintableMeshes[x].materials[z];
            }

            propertyBlocks[x] = new MaterialPropertyBlock();
            tintableMeshes[x].GetPropertyBlock(propertyBlocks[x]);
        }
        // The initial unstunned call restores the spotted objects and sets _LerpValue to 1 at once
        // instead of fading.
        ToggleStunnedState(false, true);
        // The torch switching off counts as leaving its beam. Die, DeathByDeathBox and
        // DeathForBoss all unsubscribe.
        Player.TorchTurnedOff += ExitTrigger;
    }

    public virtual bool UpdateEnemy(float _deltaTime)
    {
        if(currentEnemyState == EnemyState.Dying|| enemyIsDead) { return false; }

        CalculateMovementSpeed(_deltaTime);
        CheckForIndicator();
        SetEnemyColour(_deltaTime);
        switch (currentEnemyState)
        {
            case EnemyState.Spawning:
                CheckForSpawningFinished();
                break;

            case EnemyState.Idle:
                break;

            case EnemyState.Roaming:
                Roaming(_deltaTime);
                CheckForPlayer();
                break;

            case EnemyState.Chasing:
                ChasePlayer(_deltaTime);
                break;

            case EnemyState.Stunned:
                StunnedMovement(_deltaTime);
                TakeDamage(_deltaTime);
                break;

            case EnemyState.Recovery:
                Recovery(_deltaTime);
                break;

            case EnemyState.Dying:
                break;
        }

        transform.SetPositionAndRotation(position, rotation);

        //If the enemy is no longer in the dying state we are expecting it to continue updating
        return currentEnemyState != EnemyState.Dying;
    }

    public void ChangeState(EnemyState _state)
    {
        OnStateLeft(currentEnemyState);
        // Set before the entry handler, so a state it changes to (Dying on a critical hit) stays.
        currentEnemyState = _state;
        OnStateEntered(_state);
    }



    //PRIVATE
    void OnStateLeft(EnemyState _state)
    {
        // Without an animator nothing here is undone, including the stunned visuals. Leaving
        // Recovery stops its burn particles, and leaving Spawning fires the Spawn trigger.
        if(animator == null) { return; }

        switch (_state)
        {
            case EnemyState.Idle:
                break;

            case EnemyState.Chasing:
                break;

            case EnemyState.Stunned:
                ToggleStunnedState(false);
                animator.SetBool("Stunned", false);
                break;

            case EnemyState.Dying:
                break;

            case EnemyState.Roaming:
                break;

            case EnemyState.Recovery:
                if (activeBurnSystem)
                {
                    activeBurnSystem.Stop(true);
                }
                break;

            case EnemyState.Spawning:
                animator.SetTrigger("Spawn");
                break;
        }

    }

    void OnStateEntered(EnemyState _state)
    {
        if (!animator)
        {
            animator = GetComponent<Animator>();
        }

        switch (_state)
        {
            case EnemyState.Spawning:
                isSpawning = true;
                PlayAnimation("Spawn");
                animator.SetFloat("Multiplier", EnemyManager.currentMulitpler);

                PFXManager.PlayPFX(spawnPFX, position, PFXManager.Instance.transform);
                if (MinibossManager.Instance.fightStarted)
                {
                    AudioController.Play(groundSpawnAudio);
                }
                break;

            case EnemyState.Idle:
                AudioController.Stop(chargeAudio);
                break;

            case EnemyState.Chasing:
                break;

            case EnemyState.Stunned:
                AudioController.Play("Torch_Focus");
                AudioController.Play(hitAudio);
                AudioController.Play(chargeAudio);
                // The sounds play first. A critical hit kills at once and returns, which skips the
                // stun visuals, the Stunned bool and the burn particles.
                if (CheckForCritical()) { return; }
                ToggleStunnedState(true);
                if (animator.gameObject.activeSelf)
                {
                    animator.SetBool("Stunned", true);
                } 
                // Kept so that OnStateLeft can stop these particles when Recovery ends.
                activeBurnSystem = PFXManager.PlayPFX(highlightedPFX, pfxPivot.position, pfxPivot);
                break;

            case EnemyState.Dying:
                AudioController.Stop(chargeAudio);
                break;

            case EnemyState.Roaming:
                AudioController.Stop(chargeAudio);
                break;

            case EnemyState.Recovery:
                AudioController.Stop(chargeAudio);
                break;
        }
    }


    private void SpawnIndicator()
    {
        // The indicator starts hidden, is registered in the HUD's activeIndicators and points back
        // at this enemy. CheckForIndicator shows it, and the death paths remove and destroy it.
        UI_HUD root = UIManager.UI_HUD;
        currentIndicator = Instantiate(root.enemyIndicatorPrefab);
        currentIndicator.transform.SetParent(root.indicatorsParent, false);
        root.activeIndicators.Add(currentIndicator);
        currentIndicator.SetActive(false);
        currentIndicator.GetComponent<EnemyIndicator>().currentEnemy = this;
    }

    protected void SetEnemyColour(float _deltaTime)
    {
        // Closes a fraction of the gap to the global tint target equal to _deltaTime; e.g. at 0.02
        // s per frame, 2% of the remaining difference each frame.
        for (int x = 0; x < tintableMeshes.Length; x++)
        {
            propertyBlocks[x].SetColor("_Color",Color.Lerp(propertyBlocks[x].GetColor("_Color"), EnemyManager.currentEnemyTintTarget, _deltaTime));
            tintableMeshes[x].SetPropertyBlock(propertyBlocks[x]);
        }
    }

    public void ToggleStunnedState(bool _stunned, bool _initialSet = false)
    {
        // A null entry in either object array ends the call there, leaving later entries and the
        // material value unchanged.
        if (_stunned)
        {
            for (int x = 0; x < turnOffWhenSpotted.Length; x++)
            {
                if (turnOffWhenSpotted[x] == null)
                {
                    return;
                }
                turnOffWhenSpotted[x].gameObject.SetActive(false);
            }

            for (int x = 0; x < turnOnWhenSpotted.Length; x++)
            {
                if (turnOnWhenSpotted[x] == null)
                {
                    return;
                }
                turnOnWhenSpotted[x].gameObject.SetActive(true);
            }

            for (int x = 0; x < tintableMats.Length; x++)
            {
                tintableMats[x].SetFloat("_LerpValue", 0);
            }
        }
        else
        {
            for (int x = 0; x < turnOffWhenSpotted.Length; x++)
            {
                if (turnOffWhenSpotted[x] == null)
                {
                    return;
                }
                turnOffWhenSpotted[x].gameObject.SetActive(true);
            }

            for (int x = 0; x < turnOnWhenSpotted.Length; x++)
            {
                if (turnOnWhenSpotted[x] == null)
                {
                    return;
                }
                turnOnWhenSpotted[x].gameObject.SetActive(false);
            }

            if (!_initialSet)
            {
                // After a stun the tint fades back over time. The initial set from Init jumps
                // straight to 1.
                StartCoroutine(LerpTintableMeshes());

            }
            else
            {
                for (int x = 0; x < tintableMats.Length; x++)
                {
                    tintableMats[x].SetFloat("_LerpValue", 1);
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // A DeathBox removes the enemy without any reward, touching the player kills the player,
        // and the torch's collider stuns the enemy.
        if(other.CompareTag("DeathBox"))
        {
            DeathByDeathBox();
        }
        else if (other.CompareTag("Player"))
        {
            Player.Instance.Die(this);
        }
        else if (other.CompareTag("FlashLight"))
        {
            ChangeState(EnemyState.Stunned);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Recovery is entered here from any state, unlike ExitTrigger, which requires Stunned.
        if(other.CompareTag("FlashLight"))
        {
            ChangeState(EnemyState.Recovery);
        }
    }

    private void ExitTrigger()
    {
        if (currentEnemyState == EnemyState.Stunned)
        {
            ChangeState(EnemyState.Recovery);
        }
    }


    IEnumerator LerpTintableMeshes()
    {
        // Holds the burned look for a third of burningTime, then raises _LerpValue from 0 to 1
        // over burningTime; e.g. burningTime 3 waits 1 s and then fades over 3 s. A new stun
        // resets the value to 0 and ends the fade.
        yield return new WaitForSeconds(enemyStats.burningTime / 3); 
        float timer = enemyStats.burningTime;
        while (timer >= 0)
        {
            if (currentEnemyState == EnemyState.Stunned)
            {
                for (int x = 0; x < tintableMats.Length; x++)
                {
                    tintableMats[x].SetFloat("_LerpValue", 0);
                }
                yield break;
            }

            timer -= Time.deltaTime;
            for (int x = 0; x < tintableMats.Length; x++)
            {
                // Clamped because the last step can take timer below zero.
                float lerpPos = (enemyStats.burningTime - timer) / enemyStats.burningTime;
                lerpPos = Mathf.Clamp(lerpPos, 0f, 1f);
                tintableMats[x].SetFloat("_LerpValue",lerpPos);
            }
            yield return null;
        }
    }


    public void PlayAnimation(string _anim)
    {
        animator.Play(_anim, 0, 0.0f);
    }

    public virtual void ToggleMovement(float _speedOff)
    {
        // Zero pins currentSpeed at 0.5 and sets overrideSpeed so that CalculateMovementSpeed
        // stops replacing it. Any other value hands speed back. Stun and Recovery still write
        // currentSpeed directly.
        if(_speedOff == 0)
        {
            currentSpeed = 0.5f;
            overrideSpeed = true;
        }
        else
        {
            overrideSpeed = false;
        }
    }

    #region G&I
    protected virtual void Roaming(float _deltaTime)
    {
        Vector3 dir = transform.forward;
        position += dir * _deltaTime * (currentSpeed*speedMultipler);
    }

    protected virtual void CalculateMovementSpeed(float _deltaTime)
    {
        // Skipped while stunned so that the push-back speed set by StunnedMovement survives.
        if(currentEnemyState == EnemyState.Stunned)
        {
            return;
        }

        if (!overrideSpeed)
        {
            currentSpeed = EnemyManager.Instance.distanceSpeed;
        }

        // Uses a 2 second smoothing time, with velocity carrying SmoothDamp's state between
        // frames.
        speedMultipler = Mathf.SmoothDamp(speedMultipler, EnemyManager.currentMulitpler, ref velocity, 2f);
    }

    protected virtual void ChasePlayer(float _deltaTime)
    {
        position += transform.forward * _deltaTime * (currentSpeed*speedMultipler);
        ChasePlayerRotation(_deltaTime);
    }

    protected virtual void CheckForPlayer()
    {
        // Roaming turns into chasing once the enemy is within sightDistance of the player's node.
        float dist = Vector3.Distance(position, Player.Instance.GetNodePositon());
        if (dist <= enemyStats.sightDistance)
        {
            ChangeState(EnemyState.Chasing);
        }
    }

    protected virtual void StunnedMovement(float _deltaTime)
    {
        // Speed moves toward minus the player's speed, so the enemy is driven backwards. E.g. with
        // player speed 6, pushBackStrength 4 and multiplier 1, speed falls from 6 by 4 per second
        // and reaches -6 after 3 seconds.
        currentSpeed = Mathf.MoveTowards(currentSpeed, -Player.Instance.GetSpeed(), _deltaTime * (EnemyManager.Instance.pushBackStrength*speedMultipler));
        position += transform.forward * _deltaTime * currentSpeed;
        ChasePlayerRotation(_deltaTime);
    }

    protected virtual void UpdateHealthTicker()
    {
    }

    protected virtual void SetHealthTickerOverride(int _value)
    {
    }
    protected virtual void SetHealthTickerOverride(string _value)
    {
    }

    protected virtual void TakeDamage(float _deltaTime)
    {
        CalculateDamage(_deltaTime);
    }

    protected virtual void CalculateDamage(float _deltaTime)
    {
        // Burn rate is the torch multiplier, times the design multiplier while SuperCharge is
        // active; e.g. 1.5 × 2 uses 3 seconds of deathTimer per second lit.
        float multi = Player.Instance.TorchBurnMultiplier * (PowerupManager.Instance.currentActivePowerup == PowerUpType.SuperCharge ? DesignManager.Instance.torchBurnMultiplier : 1);
        deathTimer -= _deltaTime * multi;
        // The Dying guard keeps Die from running again.
        if (deathTimer <= 0 && currentEnemyState != EnemyState.Dying)
        {
            Die();
        }
    }

    protected virtual void Recovery(float _deltaTime)
    {
        // deathTimer drops by _deltaTime here and by the scaled amount in CalculateDamage, so an
        // enemy can still die after leaving the beam.
        recoveryTimer -= _deltaTime;
        deathTimer -= _deltaTime;
        CalculateDamage(_deltaTime);
        // Both timers are refilled, so this exposure is forgotten, and the chase resumes at full
        // distance speed.
        if (recoveryTimer <= 0)
        {
            currentSpeed = EnemyManager.Instance.distanceSpeed;
            recoveryTimer = enemyStats.burningTime;
            deathTimer = TimeToDeath;
            ChangeState(EnemyState.Chasing);
        }
        else
        {
            ChasePlayerRotation(_deltaTime);

            // Otherwise speed climbs back toward distanceSpeed by one unit per second while the
            // enemy turns toward the player.
            currentSpeed = Mathf.MoveTowards(currentSpeed, EnemyManager.Instance.distanceSpeed, _deltaTime);
            position += transform.forward * _deltaTime * currentSpeed;
        }
    }

    protected virtual void Die(bool _criticalHit = false)
    {
        enemyIsDead = true;
        BigInteger coinChnageAmount = 0;

        if (PowerupManager.Instance.currentActivePowerup == PowerUpType.CoinFrenzy || _criticalHit)//if we have a coin frenzy powerup or a critical hit, give coins, else we don't
        {
            // A critical hit pays criticalHitAmount, otherwise the CoinFrenzy amount is paid.
            // Either is scaled by the currency multiplier and doubled with a subscription; e.g.
            // 100 × 1.5 × 2 = 300.
            BigInteger coinsToAdd = _criticalHit ? DesignManager.Instance.criticalHitAmount : DesignManager.Instance.coinFrenzyAmount;
            coinChnageAmount = GameManager.MultiplierBigIntByFloat(coinsToAdd,GameManager.Instance.currentCurrencyMultiplier * (GameManager.IsSubscriptionActive ? 2 : 1));

            CurrencyManager.AddCurrency(coinChnageAmount);
            AudioController.Play("Coin");
            PFXManager.PlayPFX(DesignManager.Instance.coinPuffPFX, position, PFXManager.Instance.transform);
            PFXManager.PlayPFX(DesignManager.Instance.coinPFX, scorePopupPos.position, PFXManager.Instance.transform);
        }

        if (MinibossManager.Instance.fightStarted && !addedToBossFight)
        {
            addedToBossFight = true;
        }

        PFXManager.PlayPFX(deathPFX, pfxPivot.position, PFXManager.Instance.transform);

        // Unsubscribed before entering Dying so that the torch switching off cannot move this
        // enemy into Recovery.
        Player.TorchTurnedOff -= ExitTrigger;

        AudioController.Play(deathAudioString);
        AudioController.Play(deathVOAudioString);
        AudioController.Stop(chargeAudio);
        if (PowerupManager.Instance.currentActivePowerup == PowerUpType.SuperCharge)
        {
            AudioController.Play("Pickup_Damage_Zap");
        }
        if (PowerupManager.Instance.currentActivePowerup == PowerUpType.SuperScore)
        {
            AudioController.Play("Pickup_Points_Ping");
        }
 

        if (!hapticPlayed)
        {
            if (!GameManager.hapticsOff)
            {
                MMVibrationManager.Haptic(HapticTypes.LightImpact);
            }
        }
        // Entering Dying stops the charge sound and makes UpdateEnemy report the enemy as
        // finished.
        ChangeState(EnemyState.Dying);
        AchievementManager.RegisterAchievement(AchievementType.DefeatEnemy, 0, 1);

        EndHealthTicker();

        // The CoinFrenzy popup takes precedence, so a critical hit during CoinFrenzy shows the
        // coin text without the critical banner.
        if (!textShown)
        {
            if (PowerupManager.Instance.currentActivePowerup == PowerUpType.CoinFrenzy)
            {
                UIManager.UI_HUD.SpawnTextPopup(CameraRig.Instance.followCam.WorldToScreenPoint(scorePopupPos.position),
                    "+" + GameManager.Instance.GetCurrencyForUI(coinChnageAmount), DesignManager.currentPopupTextColour, false, true);
            }
            else if (_criticalHit)
            {
                UIManager.UI_HUD.ShowCriticalPopup(CameraRig.Instance.followCam.WorldToScreenPoint(scorePopupPos.position));
                UIManager.UI_HUD.SpawnTextPopup(CameraRig.Instance.followCam.WorldToScreenPoint(scorePopupPos.position),
                    "+" + GameManager.Instance.GetCurrencyForUI(coinChnageAmount), DesignManager.Instance.coinColour, false, true);
            }
            else
            {
                UIManager.UI_HUD.SpawnTextPopup(CameraRig.Instance.followCam.WorldToScreenPoint(scorePopupPos.position), DesignManager.enemyDeathText[type], DesignManager.currentPopupTextColour, false, false);
            }
        }

        // Removed from the HUD list before it is destroyed, so the list does not keep it.
        UIManager.UI_HUD.activeIndicators.Remove(currentIndicator);
        Destroy(currentIndicator);
    }

    private void EndHealthTicker()
    {
    }

    private bool CheckForCritical()
    {
        // With no critical counter there is no critical. Otherwise a roll between 1 and 2 must not
        // exceed CriticalMultiplier: 1.25 gives about a 25% chance, and 2 or more always succeeds.
        if (Player.Instance.upgradeSystem.CriticalCounter <= 0) { return false; }
        float randVar = UnityEngine.Random.Range(1f, 2f);
        if (randVar <= Player.Instance.upgradeSystem.CriticalMultiplier)
        {
            Die(true);
            return true;
        }
        return false;
    }

    protected void DeathByDeathBox()
    {
        // This death gives no coins, effects, sound or achievement; it does only the cleanup and
        // enters Dying.
        if (MinibossManager.Instance.fightStarted && !addedToBossFight)
        {
            addedToBossFight = true;
        }

        Player.TorchTurnedOff -= ExitTrigger;

        EndHealthTicker();
        UIManager.UI_HUD.activeIndicators.Remove(currentIndicator);
        Destroy(currentIndicator);

        ChangeState(EnemyState.Dying);
    }

    public void DeathForBoss()
    {
        // Unlike the other deaths, this leaves activeEnemies and destroys the GameObject
        // immediately instead of entering Dying.
        Player.TorchTurnedOff -= ExitTrigger;
        PFXManager.PlayPFX(deathPFX, pfxPivot.position, PFXManager.Instance.transform);

        UIManager.UI_HUD.activeIndicators.Remove(currentIndicator);
        Destroy(currentIndicator);
        EnemyManager.Instance.activeEnemies.Remove(this);
        Destroy(gameObject);
    }

    public void TriggerDeath()
    {
        // ExplodingGhoul calls this for enemies inside its blast; the death is always
        // non-critical.
        EndHealthTicker();
        Die(false);
    }

    protected virtual void ChasePlayerRotation(float _deltaTime)
    {
        // Turns the facing toward the player by at most _deltaTime × rotationSpeed radians.
        // rotationSpeed then eases from its stat value toward 5.
        Vector3 posToHeadTo = Player.Instance.GetNodePositon();
        Vector3 targetDir = posToHeadTo - position;

        Vector3 newDir = Vector3.RotateTowards(transform.forward, targetDir, (_deltaTime * rotationSpeed), 0);
        rotation = Quaternion.LookRotation(newDir);

        rotationSpeed = Mathf.Lerp(rotationSpeed, 5, _deltaTime * (rotationLerpSpeed * speedMultipler));
    }

    protected virtual void CheckForSpawningFinished()
    {
        // Waits for FinishedSpawning to clear isSpawning, then starts the chase.
        if (!isSpawning)
        {
            ChangeState(EnemyState.Chasing);
        }
    }
    #endregion

    public void FinishedSpawning()
    {
        isSpawning = false;
    }

    public virtual void CheckForIndicator()
    {
        if (!currentIndicator) { return; }
        // Only enemies no more than enemyIndicatorDistance ahead of the player along z, or behind
        // the player, are considered. The indicator shows while the first tintable mesh is not
        // visible.
        float diff = transform.position.z - Player.Instance.GetNodePositon().z;
        if (diff > DesignManager.Instance.enemyIndicatorDistance)
        {
            return;
        }

        if (!tintableMeshes[0].isVisible)
        {
            if (!currentIndicator.activeInHierarchy)
            {
                currentIndicator.SetActive(true);
                currentIndicator.GetComponent<EnemyIndicator>().SetPosition();
            }
        }
        else
        {
            if (currentIndicator.activeInHierarchy)
            {
                currentIndicator.SetActive(false);
            }
        }
    }
}
