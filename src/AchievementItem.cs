/*
 * Fills one row of an achievement list and handles claiming its reward. Init writes the texts and
 * calls SetState, which shows exactly one of three containers (complete, ready to claim, in
 * progress) and starts the matching animation or fills the progress bar. Init also keeps the
 * Achievement, which ClaimReward and MoveAchievementToComplete read later, so Init must run before
 * either of them.
 */
using Keiwando.BigInteger;
using UnityEngine;

public class AchievementItem : MonoBehaviour
{
	#region Variables

	#region Text

	[Header( "Text Hookup" )]
	[SerializeField]
	private UnityEngine.UI.Text descriptionText;

	[SerializeField]
	private UnityEngine.UI.Text rewardText;

	#endregion

	#region Gameobjects

	[Header( "GameObject Hookup" )]
	[SerializeField]
	private GameObject progress;

	[SerializeField]
	private GameObject readyToClaim;

	[SerializeField]
	private GameObject completeContainer;

	#endregion

	#region Images

	[Header( "Image Hookup" )]
	[SerializeField]
	private UnityEngine.UI.Image progressBar;

	#endregion

	#region Animations

	[Header( "Animator" )]
	[SerializeField]
	private Animator animator;

	#endregion

	/// <summary>
	/// Set by Init and read by ClaimReward and MoveAchievementToComplete.
	/// </summary>
	private Achievement achievementData;

	/// <summary>
	/// Guards ClaimReward so the reward is paid at most once per row, even if the claim button is
	/// pressed again during the animation.
	/// </summary>
	private bool achievementClaimed;
	#endregion

	#region Functions

	public void Init( Achievement _achievement )
	{
		// SetState receives the achievement as a parameter, so its position before achievementData
		// is assigned does not matter.
		SetDescriptionText( _achievement.DisplayString );

		SetRewardText( _achievement.rewardValue.ToString() );

		SetState( _achievement );

		achievementData = _achievement;
	}

	private void SetState( Achievement _achievement )
	{
		var state = _achievement.AchievementState;
		
		// For a state other than these three, all three objects end up hidden.
		completeContainer.SetActive( state == AchievementState.Achieved );
		readyToClaim.SetActive( state == AchievementState.AchievedButNotSeen );
		progress.SetActive( state == AchievementState.NotAchieved );

		if( state == AchievementState.Achieved)
		{
			animator.Play("Idle", 0, 0);
		}
		if( state == AchievementState.AchievedButNotSeen)
		{
			animator.Play("ReadyToClaim", 0, 0);
		}

		if( state == AchievementState.NotAchieved)
		{
			SetProgressBar(_achievement.FillProgress);
		}
	}

	private void SetDescriptionText( string _text )
	{
		descriptionText.text = _text;
	}

	private void SetRewardText( string _text )
	{
		rewardText.text = _text;
	}

	private void SetProgressBar( float _amount )
	{
		// Lerp clamps its factor, so an input of 1.3 fills the bar to 1 and a negative input fills
		// it to 0.
		progressBar.fillAmount = Mathf.Lerp( 0, 1, _amount );
	}

	public void ClaimReward()
	{
		if (achievementClaimed)
		{
			return;
		}

		// The flag is set before any side effect, so a second call returns at once.
		achievementClaimed = true;

		animator.SetTrigger( "ClaimReward" );

		AudioController.Play( "UI_Claim");

		CurrencyManager.AddCurrency( achievementData.rewardValue );

		// Marking the achievement Achieved here is what makes the later SetState call in
		// MoveAchievementToComplete show the complete container.
		achievementData.SetAchievementState(AchievementState.Achieved);

		PFXManager.PlayPFX(UIManager.UI_Achievements.claimPFX, this.transform.position, PFXManager.Instance.transform);
	}

	public void CallForInit()
	{
		UIManager.UI_Achievements.Init();
	}

	public void MoveAchievementToComplete()
	{
		UIManager.UI_Achievements.SetAchievementToComplete( this );

		SetState(achievementData);
	}
	

	#endregion

}
