/*
 * Runs a coin chest that charges while a FlashLight-tagged trigger overlaps it and bursts when its
 * fuse runs out. Entering the light sets the Stunned state, and Update burns the fuse only in that
 * state. Leaving returns it to Idle without refilling the fuse, so charge builds up across
 * separate exposures. Explode and ExplodeForBoss share hasExploded, so at most one of them pays
 * out and destroys the chest.
 */
using System;
using Keiwando.BigInteger;
using MoreMountains.NiceVibrations;
using UnityEngine;

public class ChestLogic : MonoBehaviour
{
	[Header("Chest Animator")]
	public Animator animator;

	[Header("PFX")]
	public GameObject deathPFX;

	private ChestState currentState;

	[Header("Time until Explode")]
	public float burningTimer = 1f;

	[Header("Test Locator")]
	public Transform textLocation;

	private bool hasExploded;

	private void Update()
	{
		if (this.currentState == ChestState.Stunned)
		{
			this.TakeDamage();
		}
	}

	private void TakeDamage()
	{
		this.burningTimer -= Time.deltaTime;
		if (this.burningTimer <= 0f)
		{
			this.Explode();
		}
	}

	private void Explode()
	{
		// Already exploded: drop back to Idle so Update stops calling TakeDamage until the queued
		// Destroy takes effect.
		if (this.hasExploded)
		{
			this.currentState = ChestState.Idle;
		}
		else
		{
			this.hasExploded = true;
			AudioController.Play("Coin");
			AudioController.Play("Chest_Explo");
			AudioController.Stop("Chest_Charge");
			AchievementManager.RegisterAchievement(AchievementType.CollectChest, 0, 1);
			PFXManager.PlayPFX(DesignManager.Instance.coinPuffPFX, this.textLocation.position, PFXManager.Instance.transform);
			PFXManager.PlayPFX(DesignManager.Instance.chestCoinPFX, this.textLocation.position, PFXManager.Instance.transform);
			if (!GameManager.hapticsOff)
			{
				MMVibrationManager.Haptic(HapticTypes.Success);
			}
			// Removed from the active special items before Destroy so that list holds no destroyed
			// chest.
			PowerupManager.Instance.activeSpecialItems.Remove(base.gameObject);
			// The float passed is the currency multiplier, doubled with an active subscription.
			// For example, a multiplier of 1.5 becomes 3 for a subscriber.
			BigInteger bigInteger = GameManager.MultiplierBigIntByFloat(DesignManager.Instance.chestCoinAmount, GameManager.Instance.currentCurrencyMultiplier * (float)((!GameManager.IsSubscriptionActive) ? 1 : 2));
			CurrencyManager.AddCurrency(bigInteger);
			UIManager.UI_HUD.SpawnTextPopup(CameraRig.Instance.followCam.WorldToScreenPoint(this.textLocation.position), "+" + GameManager.Instance.GetCurrencyForUI(bigInteger), DesignManager.Instance.coinColour, false, true);
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	/// <summary>
	/// The boss variant only plays its sound and puff; it gives no coins, achievement or haptics,
	/// and leaves activeSpecialItems untouched.
	/// </summary>
	public void ExplodeForBoss()
	{
		if (this.hasExploded)
		{
			this.currentState = ChestState.Idle;
		}
		else
		{
			this.hasExploded = true;
			AudioController.Play("Boss_Explo");
			PFXManager.PlayPFX(DesignManager.Instance.coinPuffPFX, base.transform.position, PFXManager.Instance.transform);
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("FlashLight"))
		{
			this.currentState = ChestState.Stunned;
			this.animator.SetBool("Stunned", true);
			AudioController.Play("Chest_Hit");
			AudioController.Play("Chest_Charge");
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.CompareTag("FlashLight"))
		{
			this.currentState = ChestState.Idle;
			this.animator.SetBool("Stunned", false);
			AudioController.Stop("Chest_Charge");
		}
	}
}
