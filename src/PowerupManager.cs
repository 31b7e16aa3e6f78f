/*
 * Holds the single active powerup and its countdown. SetActivePowerUp runs the leave handler for
 * the old type, then the enter handler for the new one, then the per-type colours, sounds and
 * particles, and finally a fresh timer. Update drains the timer only while a powerup is active,
 * feeds the HUD fill and returns to None at zero. Spawned chests and powerups are kept in
 * activeSpecialItems so they can be destroyed at round end or blown up for a boss.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerupManager : MonoBehaviour 
{
	public PowerUpType currentActivePowerup;

	public static PowerupManager Instance = null;

	float powerupTimer = 10000;

	public List<GameObject> activeSpecialItems = new List<GameObject>();

	void Awake()
	{
		// The first instance wins; later ones still run but are not reachable through Instance.
		if(Instance == null)
		{
			Instance = this;
		}
	}

	void Update()
	{
		if(currentActivePowerup == PowerUpType.None)
		{
			return;
		}

		powerupTimer -= Time.deltaTime;

		// Fraction of time left for the HUD bar: with 10 s active time and 2.5 s left, fillcap is
		// 0.25.
		var fillcap = powerupTimer / DesignManager.Instance.powerupActiveTime;

		UIManager.UI_HUD.UpdatePowerUpTimer(fillcap);

		if(powerupTimer <= 0)
		{
			this.SetActivePowerUp(PowerUpType.None);
      UIManager.UI_HUD.TurnOffPowerup();
		}
	}
   
	public void SetActivePowerUp(PowerUpType _type)
	{
		// OnStateLeft stops every pickup loop sound, so it must run before the switch below starts
		// the new type's loop.
		OnStateLeft(this.currentActivePowerup);
		this.currentActivePowerup = _type;
		OnStateEntered(this.currentActivePowerup);

    switch(currentActivePowerup)
    {
      case PowerUpType.CoinFrenzy:
        {
          DesignManager.SetPopupTextColour(DesignManager.Instance.coinColour);
          if(Player.Instance.artParent) Player.Instance.artParent.SetTorchColours(DesignManager.Instance.coinColour);

          AudioController.Play("Pickup_Coins_Lp");
        }
        break;
      
      case PowerUpType.SuperCharge:
        {
          DesignManager.SetPopupTextColour(DesignManager.Instance.powerColour);
          if(Player.Instance.artParent) Player.Instance.artParent.SetTorchColours(DesignManager.Instance.powerColour);

          AudioController.Play("Pickup_Damage_Lp");
        }
        break;
    }
    
		if(Player.Instance.artParent)
		{
			Player.Instance.artParent.PlayPowerupPFX(this.currentActivePowerup);
		}

		UIManager.UI_HUD.UpdateBatteryFillColour();

		// The timer is reset even when switching to None, where Update ignores it.
		powerupTimer = DesignManager.Instance.powerupActiveTime;
	}

	void OnStateEntered(PowerUpType _type)
	{
		switch(_type)
		{
			case PowerUpType.None:
				{
					if(Player.Instance.artParent)
					{
						Player.Instance.artParent.SetTorchColours(DataManager.torchData[SaveData.GetCurrentTorchString()].torchColour);
						Player.Instance.artParent.StopPFX();
					}

					DesignManager.SetPopupTextColour(Color.white);
					DesignManager.Instance.currentScoreMultiplier = 1;

          // The character highlight stays on while the primary mouse button is held.
          if(!Input.GetMouseButton(0))
          {
					  if(Player.Instance.artParent) Player.Instance.artParent.characterHighlight.SetActive(false);
          }
				}
				break;
     
			case PowerUpType.CoinFrenzy:
				{
          
				}
				break;
      
			case PowerUpType.SuperCharge:
				{
          
				}
				break;
		}
	}

	void OnStateLeft(PowerUpType _type)
	{
		switch(_type)
		{
			case PowerUpType.None:
				{
					// Leaving None means a powerup has just started, so the torch cooldown is
					// cleared and the torch timer refilled: 5 s on time times a 1.3 battery life
					// multiplier gives 6.5 s.
					Player.Instance.torchCooldown = 0;
					Player.Instance.torchTimer = DesignManager.Instance.torchOnTime * Player.Instance.upgradeSystem.BatteryLifeMultiplier;
				}
				break;
      
      case PowerUpType.CoinFrenzy:
        {
          AudioController.Stop("Pickup_Coins_Lp");
        }
        break;

      case PowerUpType.SuperCharge:
        {
          AudioController.Stop("Pickup_Damage_Lp");
        }
        break;
		}

    AudioController.Stop("Pickup_Points_Lp");
    AudioController.Stop("Pickup_Coins_Lp");
    AudioController.Stop("Pickup_Damage_Lp");
	}

	public void ClearActiveItems()
	{
		// Destroy only takes effect at the end of the frame, so the list is emptied afterwards in
		// one step.
		for(int i = activeSpecialItems.Count - 1; i > -1;i--)
		{
			Destroy(activeSpecialItems[i]);
		}
		activeSpecialItems.Clear();

    AudioController.Stop("Pickup_Points_Lp");
    AudioController.Stop("Pickup_Coins_Lp");
    AudioController.Stop("Pickup_Damage_Lp");
	}

	public void ClearActiveItemsForBoss()
	{
		var count = activeSpecialItems.Count;

		for(int i = count-1; i > -1;i--)
		{

			var chest = activeSpecialItems[i].GetComponent<ChestLogic>();
			var power = activeSpecialItems[i].GetComponent<Powerup>();

			// An item may carry a chest, a powerup or neither. DestoryForBoss does not remove the
			// powerup from the list, so the Clear below is what empties it.
			if(chest)
			{
				chest.ExplodeForBoss();
			}
			if(power)
			{
				power.DestoryForBoss();
        AudioController.Stop("Pickup_Points_Lp");
        AudioController.Stop("Pickup_Coins_Lp");
        AudioController.Stop("Pickup_Damage_Lp");
			}
		}

		activeSpecialItems.Clear();
	}

	public void EORReset()
	{
    UIManager.UI_HUD.TurnOffPowerup();
		// Calling this while already None still runs OnStateLeft(None), so the torch cooldown and
		// timer are reset as well.
		SetActivePowerUp(PowerUpType.None);
		ClearActiveItems();
	}
}
