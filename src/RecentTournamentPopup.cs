/*
 * Shows a finished tournament's result: title, image, the player's rank and, when one was won, the
 * prize. Init captures the tournament id, match id, bundle and awarded prize id that
 * DismissAndClaimPrizeIfAny later hands back to DuelsManager, so Init must run before the close
 * button is used. A null prize bundle means nothing was won, and it drives every visibility choice
 * here.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecentTournamentPopup : MonoBehaviour
{
	[Header("Hierarchy - Tournament Details")]
	[SerializeField]
	private Text titleLabel;
	[SerializeField]
	private Text subTitleLabel;
	[SerializeField]
	private RawImage tournamentImage;
	[SerializeField]
	private Text rankingValueLabel;

	[Header("Hierarchy - General")]
	[SerializeField]
	private TournamentPrizeItem prizeItem;
	[SerializeField]
	private TournamentPrizeItemFeatured featuredPrizeItem;
	[SerializeField]
	private Text closeButtonText;

	[SerializeField]
	private GameObject[] showWhenWonPrize;
	[SerializeField]
	private GameObject[] showWhenNotWonPrize;

	private DuelsManager duelsManager;
	private DuelsManager.GetCommonResponse_PrizeBundle prizeBundle;
	private string awardedPrizeId;

	// Match Details
	private string tournamentId;
	private string matchId;

	public void Init(DuelsManager _duelsManager, DuelsManager.GetMatchDetailsResponse_TournamentDetails _tournament, string _matchId,
		int _playerRank, DuelsManager.GetCommonResponse_PrizeBundle _prizeBundle, string _awardedPrizeId)
	{
		duelsManager = _duelsManager;
		tournamentId = _tournament.tournamentId;
		awardedPrizeId = _awardedPrizeId;

		matchId = _matchId;

		//---

		if (titleLabel != null)
		{
			titleLabel.text = _tournament.title;
		}
		if (subTitleLabel != null)
		{
			subTitleLabel.text = _tournament.subtitle;
		}

		if (!string.IsNullOrEmpty(_tournament.imageUrl))
		{
			duelsManager.GetImageByName(tournamentImage, _tournament.imageUrl);
		}

		rankingValueLabel.text = _playerRank.ToString();

		//---

		prizeBundle = _prizeBundle;
		bool hasPrize = prizeBundle != null;
		// A prize counts as featured when either the tournament title is featured or the bundle is
		// a real-world prize. In both cases the featured item replaces the regular one.
		bool isFeaturedPrize = duelsManager.IsFeaturedTournament(_tournament.title) ||
			duelsManager.IsRealWorldPrize(prizeBundle);

		// Both items are set explicitly, so when there is no prize both are hidden.
		prizeItem.gameObject.SetActive(hasPrize && !isFeaturedPrize);
		featuredPrizeItem.gameObject.SetActive(hasPrize && isFeaturedPrize);

		for (int i = 0; i < showWhenWonPrize.Length; ++i)
		{
			showWhenWonPrize[i].SetActive(prizeBundle != null);
		}

		for (int i = 0; i < showWhenNotWonPrize.Length; ++i)
		{
			showWhenNotWonPrize[i].SetActive(prizeBundle == null);
		}

		if (prizeBundle != null)
		{
			if (isFeaturedPrize)
			{
				DuelsManager.FeaturedPrizeInfo prizeInfo = duelsManager.GetFeaturedPrizeInfo(prizeBundle);

				featuredPrizeItem.Init(
					duelsManager,
					prizeBundle,
					prizeInfo);
			}
			else
			{
				prizeItem.Init(duelsManager, prizeBundle);
			}
		}

		// The button label depends on whether there is a prize to claim, matching the branch that
		// DismissAndClaimPrizeIfAny takes.
		closeButtonText.text = duelsManager.GetClaimOrCloseText(prizeBundle != null);
	}

	public void DismissAndClaimPrizeIfAny()
	{
		// With a prize, the award call is made. Without one, the details are just closed. Both
		// calls use the ids captured in Init.
		if (prizeBundle != null)
		{
			duelsManager.AwardPrize(tournamentId, matchId, prizeBundle, awardedPrizeId);
		}
		else
		{
			duelsManager.CloseRecentTournamentDetails(tournamentId, matchId);
		}
	}
}
