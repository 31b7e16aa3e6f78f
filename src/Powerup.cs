/*
 * A collectible that charges while the player's flashlight trigger overlaps it and fires its
 * powerup once enough light time has built up. Entering the FlashLight trigger starts the burn,
 * and leaving it or the static Player.TorchTurnedOff event pauses it. Update counts the timer down
 * only while burning. TriggerPowerup hands the type to PowerupManager, plays feedback, takes the
 * object off the manager's activeSpecialItems list and destroys it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Powerup : MonoBehaviour 
{
	[Header("Powerup Type")]
	public PowerUpType powerupType;

	[Header("Animator")]
	public Animator animator;

	[Header("PFX")]
	public GameObject deathPFX;

	bool isBurning;
	float timer = 1000;

	void Start()
	{
		// The timer is set once here and never reset on exit, so burn time adds up across visits:
		// with a 2 s burn time, 1.5 s in the light, leaving, then 0.5 s more still triggers it.
		timer = DesignManager.Instance.powerupBurnTime;

		// The handler is on a static event, so it is removed both in TriggerPowerup and in
		// OnDestroy to stop it firing on a destroyed object.
		Player.TorchTurnedOff += ExitTrigger;
	}

	void OnDestroy()
	{
		Player.TorchTurnedOff -= ExitTrigger;
	}

	void Update()
	{
		if(isBurning)
		{
			timer -= Time.deltaTime;

			if(timer <= 0)
			{
				TriggerPowerup();
			}
		}
	}

	void TriggerPowerup()
	{
		PowerupManager.Instance.SetActivePowerUp(powerupType);

		UIManager.UI_HUD.TurnOnPowerUp(this.powerupType);

		switch(powerupType)
		{
			case PowerUpType.CoinFrenzy:
				{
					// The popup appears where the follow camera projects this object's world
					// position onto the screen.
					UIManager.UI_HUD.SpawnTextPopup(CameraRig.Instance.followCam.WorldToScreenPoint(this.transform.position), LocManager.instance.Get(LocIDs.Powerup_Coins), DesignManager.currentPopupTextColour, true);
				}
				break;
      
			case PowerUpType.SuperCharge:
				{
					UIManager.UI_HUD.SpawnTextPopup(CameraRig.Instance.followCam.WorldToScreenPoint(this.transform.position), LocManager.instance.Get(LocIDs.Powerup_Damage), DesignManager.currentPopupTextColour, true);
				}
				break;

      case PowerUpType.SuperScore:
        {
          UIManager.UI_HUD.SpawnTextPopup(CameraRig.Instance.followCam.WorldToScreenPoint(this.transform.position), "TRIPLE SCORE!", DesignManager.currentPopupTextColour, true);
        }
        break;
		}

		var go = Instantiate(deathPFX);
		go.transform.position = this.transform.position;
		go.GetComponent<ParticleSystem>().Play();
		AudioController.Play("Powerup_Explo");
		AudioController.Stop("Powerup_Charge");

		if(!GameManager.hapticsOff)
		{
			MoreMountains.NiceVibrations.MMVibrationManager.Haptic(MoreMountains.NiceVibrations.HapticTypes.LightImpact);
		}

		AchievementManager.RegisterAchievement(AchievementType.CollectBoost, 0, 1);
		GameManager.Instance.AddPowerupsThisRound(1);

		Player.TorchTurnedOff -= ExitTrigger;

		// Removing itself here stops a later ClearActiveItems from destroying this object a second
		// time.
		PowerupManager.Instance.activeSpecialItems.Remove(this.gameObject);

		Destroy(gameObject);
	}

	public void DestoryForBoss()
	{
		PFXManager.PlayPFX(deathPFX, transform.position, PFXManager.Instance.transform);
		AudioController.Play("Boss_Explo");

		Destroy(gameObject);
		AudioController.Stop("Pickup_Points_Lp");
		AudioController.Stop("Pickup_Coins_Lp");
		AudioController.Stop("Pickup_Damage_Lp");
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("FlashLight"))
		{
			isBurning = true;

			animator.SetBool("Stunned", true);

			AudioController.Play("Powerup_Start");
			AudioController.Play("Powerup_Charge");
		}
	}

	void OnTriggerExit(Collider other)
	{
		if(other.CompareTag("FlashLight"))
		{
			isBurning = false;

			animator.SetBool("Stunned", false);

			AudioController.Stop("Powerup_Charge");
		}
	}

  /// <summary>
  /// Mirrors OnTriggerExit for when the torch turns off while the light is still overlapping, and
  /// does nothing if not burning.
  /// </summary>
  void ExitTrigger()
  {
    if(isBurning)
    {
      isBurning = false;

      animator.SetBool("Stunned", false);

      AudioController.Stop("Powerup_Charge");
    }
  }
}
