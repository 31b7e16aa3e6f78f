/*
 * A coin-giving enemy that never spots the player and shows no indicator. It moves at its own stat
 * speed instead of the distance-based one. Killing it pays fairyCoinAmount, scaled by the currency
 * multiplier and doubled with a subscription, shows its own popup and records the fairy
 * achievement before the base death runs.
 */
using Keiwando.BigInteger;
using UnityEngine;

public class GoldenFairy : Enemy
{
    protected override void CheckForPlayer()
    {
        return;
    }

    protected override void Die(bool _criticalHit = false)
    {
        PFXManager.PlayPFX(DesignManager.Instance.coinPFX, scorePopupPos.position, PFXManager.Instance.transform);
        BigInteger coinAmount = GameManager.MultiplierBigIntByFloat(DesignManager.Instance.fairyCoinAmount, GameManager.Instance.currentCurrencyMultiplier * (GameManager.IsSubscriptionActive ? 2 : 1));
        CurrencyManager.AddCurrency(coinAmount);
        UIManager.UI_HUD.SpawnTextPopup(CameraRig.Instance.followCam.WorldToScreenPoint(scorePopupPos.position), "+" + GameManager.Instance.GetCurrencyForUI(coinAmount), DesignManager.Instance.coinColour, false, true);
        // Suppresses the base death popup. Base Die still adds its own coins on CoinFrenzy or a
        // critical hit.
        textShown = true;

        AchievementManager.RegisterAchievement(AchievementType.DefeatFairy,0, 1);
        AudioController.Play("Fairy_Explo");

        base.Die(_criticalHit);
    }

    public override void CheckForIndicator()
    {
        return;
    }


    float speedVelocity;

    protected override void CalculateMovementSpeed(float _deltaTime)
    {
        // Unlike the base version this runs while stunned too, so without an override speed keeps
        // easing toward movementSpeed with a 0.5 s smoothing time.
        if (!overrideSpeed)
        {
            currentSpeed = Mathf.SmoothDamp(currentSpeed, enemyStats.movementSpeed, ref speedVelocity, 0.5f);
        }

        speedMultipler = Mathf.SmoothDamp(speedMultipler, EnemyManager.currentMulitpler, ref velocity, 2f);
    }

    protected override void Recovery(float _deltaTime)
    {
        recoveryTimer -= _deltaTime;
        deathTimer -= _deltaTime;
        CalculateDamage(_deltaTime);

        if (recoveryTimer <= 0)
        {
            // Refills both timers and chases again, leaving speed to keep easing toward
            // movementSpeed.
            recoveryTimer = enemyStats.burningTime;
            deathTimer = TimeToDeath;
            ChangeState(EnemyState.Chasing);
        }
        else
        {
            ChasePlayerRotation(_deltaTime);

            currentSpeed = Mathf.MoveTowards(currentSpeed, enemyStats.movementSpeed, _deltaTime);
            position += transform.forward * _deltaTime * currentSpeed;
        }
    }
}
