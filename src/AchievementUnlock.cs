/*
 * Shows the unlock banner for an achievement: it writes the achievement's display string, fires
 * the unlock animation trigger and plays the unlock sound.
 */
using UnityEngine;

public class AchievementUnlock : MonoBehaviour
{
	#region Variables

	#region Animators

	[Header( "Animator" )]
	public Animator controller;

	#endregion

	#region Texts

	[Header( "UI Hookup" )]
	public UnityEngine.UI.Text achievementNameText;

	public UnityEngine.UI.Text rewardText;

	#endregion

	#endregion

	#region Functions

	public void UnlockAchievemnt( Achievement _ach )
	{
		achievementNameText.text = _ach.DisplayString;

		controller.SetTrigger( "AchivUnlocked" );

		AudioController.Play("UI_Achieve");
	}

	#endregion
}
