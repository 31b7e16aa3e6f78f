/*
 * One entry in the tournament list. It shows title, subtitle and image, keeps the tournament for
 * the selection callback, and refreshes its time-left label about once a second from the end date
 * read in Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentListItem : MonoBehaviour
{
	public DuelsManager.GetTournamentListResponse_Tournament tournament
	{
		get;
		private set;
	}

	[SerializeField]
	private Text titleLabel;
	[SerializeField]
	private Text subTitleLabel;
	[SerializeField]
	private RawImage tournamentImage;
	[SerializeField]
	private Text timeLeftLabel;

	//---

	private DuelsManager duelsManager;

	public void Init(DuelsManager _duelsManager, DuelsManager.GetTournamentListResponse_Tournament _tournament)
	{
		duelsManager = _duelsManager;
		tournament = _tournament;

		if (titleLabel != null)
		{
			titleLabel.text = _tournament.title;
		}
		if (subTitleLabel != null)
		{
			subTitleLabel.text = _tournament.subtitle;
		}

		// A featured tournament first requests the shared featured image. An imageUrl, when
		// present, is requested afterwards.
		if (duelsManager.IsFeaturedTournament(_tournament.title))
		{
			duelsManager.GetImageByName(tournamentImage, duelsManager.featuredTournamentImageName);
		}

		if (!string.IsNullOrEmpty(_tournament.imageUrl))
		{
			duelsManager.GetImageByName(tournamentImage, _tournament.imageUrl);
		}

		endDate = _tournament.GetEndDate();
	}

	public void TournamentSelected()
	{
		// Sends the tournament stored in Init, so Init must have run before selection.
		duelsManager.TournamentSelected(tournament);
	}

	//---

	private System.DateTime endDate;
	private float refreshTime;

	private void Update()
	{
		// Because refreshTime starts at 0, the label is filled on the first frame. timeLeftLabel
		// must be assigned, since it is used here without a null check.
		if (Time.time > refreshTime)
		{
			refreshTime = Time.time + 1f;
			timeLeftLabel.text = DuelsManager.FormatTimeLeft(endDate);
		}
	}
}
