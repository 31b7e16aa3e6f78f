/*
 * Fills the tournament details screen from a tournament list entry. It sets labels, dates and the
 * image, rebuilds the prize list from scratch ordered by starting rank, and toggles DuelsManager's
 * featured and non-featured objects. Update then refreshes a countdown to the end date about once
 * a second. The play and leaderboard buttons forward to DuelsManager. The leaderboard button's
 * state comes from enableLeaderboardButton, which must be set before the screen is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TournamentDetails : MonoBehaviour
{
	[SerializeField]
	private Text titleLabel;
	[SerializeField]
	private Text subTitleLabel;

	[SerializeField]
	private RawImage tournamentImage;

	[SerializeField]
	private Text startDateLabel;
	[SerializeField]
	private Text endDateLabel;
	[SerializeField]
	private Text timeLeftLabel;

	[SerializeField]
	private Transform prizesParent;
	[SerializeField]
	private GameObject prizeItemPrefab;

	[SerializeField]
	private Button leaderboardButton;

	private DuelsManager duelsManager;

	internal bool enableLeaderboardButton;

	private System.DateTime endDate;

	public void Init(DuelsManager _duelsManager, DuelsManager.GetTournamentListResponse_Tournament _tournament)
	{
		duelsManager = _duelsManager;
		bool isFeaturedGame = duelsManager.IsFeaturedTournament(_tournament.title);

		//---

		if (titleLabel != null)
		{
			titleLabel.text = _tournament.title;
		}
		if (subTitleLabel != null)
		{
			subTitleLabel.text = _tournament.subtitle;
		}
		if (startDateLabel != null)
		{
			System.DateTime sDate = _tournament.GetStartDate();
			startDateLabel.text = sDate.ToShortDateString() + " / " + sDate.ToShortTimeString();
		}

		// endDate is stored even when there is no end-date label, because Update's countdown reads
		// it.
		endDate = _tournament.GetEndDate();
		if (endDateLabel != null)
		{
			endDateLabel.text = endDate.ToShortDateString() + " / " + endDate.ToShortTimeString();
		}

		//---

		if (isFeaturedGame)
		{
			// A featured tournament that also has an imageUrl triggers both image requests, and
			// the imageUrl request is issued second.
			duelsManager.GetImageByName(tournamentImage, duelsManager.featuredTournamentImageName);
		}

		if (!string.IsNullOrEmpty(_tournament.imageUrl))
		{
			duelsManager.GetImageByName(tournamentImage, _tournament.imageUrl);
		}

		//---

		while (prizesParent.childCount > 0)
		{
			// Children are removed from the last one with DestroyImmediate so that childCount
			// drops on each pass. A deferred Destroy would leave the count unchanged and the loop
			// would not end.
			DestroyImmediate(prizesParent.GetChild(prizesParent.childCount - 1).gameObject);
		}

		List<TournamentPrizeItem> prizes = new List<TournamentPrizeItem>();

		for (int i = 0; i < _tournament.prizeBundles.Length; ++i)
		{
			DuelsManager.GetTournamentListResponse_PrizeBundle prize = _tournament.prizeBundles[i];

			// Real-world prizes use the featured prefab held by DuelsManager.
			// TournamentPrizeItemFeatured derives from TournamentPrizeItem, so both kinds go into
			// one list.
			if (duelsManager.IsRealWorldPrize(prize))
			{
				// Featured Prize

				GameObject prizeInstance = Instantiate(
					duelsManager.featuredPrizePrefab,
					prizesParent);

				TournamentPrizeItemFeatured prizeItemInstance = prizeInstance.GetComponent<TournamentPrizeItemFeatured>();

				prizeItemInstance.Init(
					duelsManager,
					prize,
					duelsManager.GetFeaturedPrizeInfo(prize));

				prizes.Add(prizeItemInstance);
			}
			else
			{
				// Regular Prize

				GameObject prizeInstance = Instantiate(
					prizeItemPrefab,
					prizesParent);

				TournamentPrizeItem prizeItemInstance = prizeInstance.GetComponent<TournamentPrizeItem>();

				prizeItemInstance.Init(duelsManager, prize);

				prizes.Add(prizeItemInstance);
			}
		}

		// Sort ascending by starting rank
		prizes.Sort((prizeA, prizeB) =>
		{
			return prizeA.prizeBundle.rankFrom.CompareTo(prizeB.prizeBundle.rankFrom);
		});

		// Set prize order by new sorted order
		for (int i = 0; i < prizes.Count; ++i)
		{
			// Sibling order under prizesParent decides display order, so this makes the sorted
			// list the on-screen order.
			prizes[i].transform.SetSiblingIndex(i);
		}

		//---

		for (int i = 0; i < duelsManager.enableWhenFeaturedEvent.Length; ++i)
		{
			// These objects belong to DuelsManager, so each Init overwrites whatever state the
			// previously shown tournament left.
			duelsManager.enableWhenFeaturedEvent[i].SetActive(isFeaturedGame);
		}

		for (int i = 0; i < duelsManager.enableWhenNotFeaturedEvent.Length; ++i)
		{
			duelsManager.enableWhenNotFeaturedEvent[i].SetActive(!isFeaturedGame);
		}
	}
	
	private void OnEnable()
	{
		// The state is reapplied on every enable, so a flag changed while the screen was hidden
		// takes effect when it opens.
		DuelsManager.SetAnimatedButtonState(leaderboardButton, enableLeaderboardButton);
	}

	//---

	private float refreshTime;

	private void Update()
	{
		if (timeLeftLabel == null)
		{
			// Without a label the countdown has nothing to show, so the component disables itself
			// and Update stops being called.
			enabled = false;
			return;
		}

		// refreshTime starts at 0, so the first Update fills the countdown at once. After that it
		// is rewritten about once a second.
		if (Time.time > refreshTime)
		{
			refreshTime = Time.time + 1f;
			timeLeftLabel.text = DuelsManager.FormatTimeLeft(endDate);
		}
	}

	public void TournamentSelected()
	{
		duelsManager.PlayTournamentMatch();
	}

	public void ViewLeaderboard()
	{
		duelsManager.ViewLeaderboard();
	}
}
