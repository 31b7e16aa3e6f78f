/*
 * Runs the Duels panel: tournaments from the tournament server, their details and leaderboards,
 * tournament matches, and the results of finished tournaments. It sits on the Duels panel object.
 * On enable it lists the open tournaments, reopens the one just played, and shows the oldest
 * finished tournament not yet claimed or closed in the recent tournament popup. A match started
 * here sets startState to SubmitScore, which sends the end-of-round screen back to this panel and
 * its score (through GameHasFinished) to the server. The server is reached with JSON requests
 * whose answers are read into the nested response classes below.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Keiwando.BigInteger;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Every server call goes through Call, whose server method returns the answer string directly, so
/// each panel action waits for its reply; a refused or unreadable answer comes back as null, and
/// each caller then stops without changing the screen further.
/// </summary>
public class DuelsManager : MonoBehaviour
{
	/// <summary>
	/// Only SubmitScore changes behaviour: OnEnable and GameHasFinished both test for it.
	/// </summary>
	public enum StartStates
	{
		None,
		SubmitScore
	}

	// SubmitScore from PlayTournamentMatch until this panel opens again after the run.
	public static StartStates startState = StartStates.None;

	[Header("Tournament List")]
	[SerializeField]
	private Transform tournamentListParent;
	[SerializeField]
	private GameObject tournamentListItemPrefab;
	/// <summary>
	/// Shown and hidden by toggling its GameObject; TournamentSelected relies on this to make it
	/// read its leaderboard flag again.
	/// </summary>
	[SerializeField]
	private TournamentDetails tournamentDetails;

	[Header("Leaderboard")]
	[SerializeField]
	private GameObject leaderboardPanel;
	[SerializeField]
	private Transform leaderboardListParent;
	[SerializeField]
	private GameObject leaderboardItemPrefab;

	[Header("Finished Tournaments")]
	[SerializeField]
	private RecentTournamentPopup recentTournamentPopup;

	[Header("Featured Tournament")]
	public string featuredTournamentImageName;
	public GameObject featuredPrizePrefab;
	public GameObject[] enableWhenFeaturedEvent = new GameObject[0];
	public GameObject[] enableWhenNotFeaturedEvent = new GameObject[0];

	[Header("Images and Games")]
	[SerializeField]
	private Texture[] images = new Texture[0];
	[SerializeField]
	private MinigameData bossBattleGame;
	[SerializeField]
	private MinigameData hordeGame;

	private const string PLAYER_ID_KEY = "DuelsPlayerId";

	// The match being played, and the tournament of the last score sent.
	private static string matchTournamentId;
	private static string matchId;
	/// <summary>
	/// Set only after the server accepted a score; OnEnable reads it once to reopen that
	/// tournament, then clears it.
	/// </summary>
	private static string lastSubmittedTournamentId;

	/// <summary>
	/// Null until a list item is chosen; PlayTournamentMatch and ViewLeaderboard do nothing while
	/// it is null.
	/// </summary>
	private GetTournamentListResponse_Tournament selectedTournament;
	/// <summary>
	/// Keyed by prizeId and filled from both the list and finished-tournament answers; a later
	/// prize with the same id replaces the earlier one.
	/// </summary>
	private readonly Dictionary<string, GetCommonResponse_Prize> prizes = new Dictionary<string, GetCommonResponse_Prize>();
	/// <summary>
	/// Holds titles, not ids, and shown code only adds to it, so a title once seen as featured
	/// stays featured for this component's life.
	/// </summary>
	private readonly HashSet<string> featuredTitles = new HashSet<string>();

	//---

	public static string PlayerId
	{
		get
		{
			// Made once, on the first read, as 32 hex digits (Guid format "N") and saved at once,
			// so the same id goes with every request in later sessions too.
			if (!PlayerPrefs.HasKey(PLAYER_ID_KEY))
			{
				PlayerPrefs.SetString(PLAYER_ID_KEY, Guid.NewGuid().ToString("N"));
				PlayerPrefs.Save();
			}
			return PlayerPrefs.GetString(PLAYER_ID_KEY);
		}
	}

	private static string PlayerName
	{
		// An id starting "3fa2" gives "Player 3FA2"; Min keeps Substring in range for an id
		// shorter than four characters.
		get { return "Player " + PlayerId.Substring(0, Mathf.Min(4, PlayerId.Length)).ToUpperInvariant(); }
	}

	private void OnEnable()
	{
		// Opening after a tournament run (finished or quit) ends it, so the next normal game
		// goes back to the menu.
		string reopenTournamentId = null;
		if (startState == StartStates.SubmitScore)
		{
			startState = StartStates.None;
			matchTournamentId = null;
			matchId = null;
			// This is non-null only when the server accepted the run's score; a quit run or a
			// failed submission reopens nothing.
			reopenTournamentId = lastSubmittedTournamentId;
		}
		// Cleared on every open so an id left from an earlier run can never reopen a tournament
		// later.
		lastSubmittedTournamentId = null;

		RefreshTournamentList(reopenTournamentId);
		ShowNextRecentTournament();
	}

	// The details (a panel of their own) and the leaderboard close with this panel, as when a
	// match starts.
	private void OnDisable()
	{
		CloseTournamentDetails();
	}

	private void RefreshTournamentList(string _selectTournamentId)
	{
		// The old items are removed before the request, so a failed request leaves the list empty.
		ClearChildren(tournamentListParent);

		GetTournamentListResponse response = Call<GetTournamentListResponse>(DuelsServer.TournamentServer.GetTournamentList, new DuelsRequest());
		if (response == null)
		{
			return;
		}
		RememberPrizes(response.prizes);

		for (int i = 0; i < response.tournaments.Length; ++i)
		{
			GetTournamentListResponse_Tournament tournament = response.tournaments[i];
			if (tournament.featured)
			{
				featuredTitles.Add(tournament.title);
			}

			GameObject item = Instantiate(tournamentListItemPrefab, tournamentListParent);
			item.name = tournament.tournamentId;
			item.GetComponent<TournamentListItem>().Init(this, tournament);

			// The reopened tournament is selected while the list is still being built, as soon as
			// its item exists.
			if (tournament.tournamentId == _selectTournamentId)
			{
				TournamentSelected(tournament);
			}
		}
	}

	public void TournamentSelected(GetTournamentListResponse_Tournament _tournament)
	{
		selectedTournament = _tournament;

		// The leaderboard opens once the player has a score there. The flag is read on enable.
		tournamentDetails.gameObject.SetActive(false);
		// playerRank above 0 means a score exists, so the first visit to a tournament has the
		// leaderboard button off.
		tournamentDetails.enableLeaderboardButton = _tournament.playerRank > 0;
		tournamentDetails.Init(this, _tournament);
		tournamentDetails.gameObject.SetActive(true);
	}

	public void CloseTournamentDetails()
	{
		CloseLeaderboard();
		tournamentDetails.gameObject.SetActive(false);
	}

	public void ReturnToMenu()
	{
		PanelManager.Instance.SwitchToScreen(PanelID.Duels, PanelID.MainMenu);
	}

	//--- Matches

	public void PlayTournamentMatch()
	{
		if (selectedTournament == null)
		{
			return;
		}

		// GetGameType falls back to Normal for an unknown name, which matches neither game, so
		// such a tournament logs an error and starts nothing.
		MinigameType gameType = selectedTournament.GetGameType();
		MinigameData game = gameType == MinigameType.BossBattle ? bossBattleGame : gameType == MinigameType.Horde ? hordeGame : null;
		if (game == null)
		{
			Debug.LogError("Duels: no game set up for tournament type " + selectedTournament.gameType);
			return;
		}

		DuelsRequest request = new DuelsRequest();
		request.tournamentId = selectedTournament.tournamentId;
		GetStartMatchResponse response = Call<GetStartMatchResponse>(DuelsServer.TournamentServer.StartMatch, request);
		if (response == null)
		{
			return;
		}

		// Set only once the server has handed out a match; from here GameHasFinished accepts one
		// score.
		startState = StartStates.SubmitScore;
		matchTournamentId = response.tournamentId;
		matchId = response.matchId;

		PanelManager.Instance.DisableScreen(PanelID.Duels);
		MinigameManager.Instance.StartMinigame(game);
	}

	// The score of the run started by PlayTournamentMatch: waves for a boss battle, distance for
	// a horde.
	public static void GameHasFinished(int _score)
	{
		if (startState != StartStates.SubmitScore || string.IsNullOrEmpty(matchId))
		{
			Debug.LogWarning("Duels: a score arrived with no tournament match being played");
			return;
		}

		DuelsRequest request = new DuelsRequest();
		request.tournamentId = matchTournamentId;
		request.matchId = matchId;
		request.score = _score;
		// Cleared before sending, so a second score for the same run fails the guard above even
		// when this submission fails.
		matchId = null;

		if (Call<GetCommonResponse>(DuelsServer.TournamentServer.SubmitScore, request) != null)
		{
			// Only an accepted score marks the tournament to reopen; matchTournamentId stays set
			// until OnEnable clears it.
			lastSubmittedTournamentId = matchTournamentId;
		}
	}

	//--- Leaderboard

	public void ViewLeaderboard()
	{
		if (selectedTournament == null)
		{
			return;
		}

		DuelsRequest request = new DuelsRequest();
		request.tournamentId = selectedTournament.tournamentId;
		GetMatchLeaderboardResponse response = Call<GetMatchLeaderboardResponse>(DuelsServer.TournamentServer.GetLeaderboard, request);
		if (response == null)
		{
			return;
		}

		// Rows are cleared only after a good answer, so a failed request leaves the previous rows
		// and panel state as they were.
		ClearChildren(leaderboardListParent);
		// Read once; each row is marked as the player's own when its playerId equals this id.
		string ownId = PlayerId;
		for (int i = 0; i < response.leaderboard.Length; ++i)
		{
			GetMatchLeaderboardResponse_LeaderboardItem item = response.leaderboard[i];
			GameObject row = Instantiate(leaderboardItemPrefab, leaderboardListParent);
			row.GetComponent<LeaderboardListItem>().Init(item, item.playerId == ownId);
		}
		leaderboardPanel.SetActive(true);
	}

	public void CloseLeaderboard()
	{
		// Checked because this also runs from OnDisable through CloseTournamentDetails.
		if (leaderboardPanel != null)
		{
			leaderboardPanel.SetActive(false);
		}
	}

	//--- Finished tournaments

	private void ShowNextRecentTournament()
	{
		if (recentTournamentPopup == null)
		{
			return;
		}

		GetRecentMatchesResponse response = Call<GetRecentMatchesResponse>(DuelsServer.TournamentServer.GetFinishedTournaments, new DuelsRequest());
		// A failed request and an empty list both hide the popup.
		if (response == null || response.matches.Length == 0)
		{
			recentTournamentPopup.gameObject.SetActive(false);
			return;
		}
		RememberPrizes(response.prizes);

		// Only the first listed match is shown; AwardPrize and CloseRecentTournamentDetails ask
		// again after their own request, and the popup then shows whatever the server lists first.
		GetMatchDetailsResponse match = response.matches[0];
		GetMatchDetailsResponse_TournamentDetails tournament = match.tournament;
		if (tournament.featured)
		{
			featuredTitles.Add(tournament.title);
			if (string.IsNullOrEmpty(tournament.imageUrl))
			{
				// This writes into the answer object that is then handed to the popup.
				tournament.imageUrl = featuredTournamentImageName;
			}
		}

		recentTournamentPopup.gameObject.SetActive(true);
		// Passing null when wonPrize is false lets the popup tell a lost tournament from the empty
		// bundle object the server sends.
		recentTournamentPopup.Init(this, tournament, match.matchId, match.playerRank,
			match.wonPrize ? match.prizeBundle : null, match.awardedPrizeId);
	}

	public void AwardPrize(string _tournamentId, string _matchId, GetCommonResponse_PrizeBundle _prizeBundle, string _awardedPrizeId)
	{
		DuelsRequest request = new DuelsRequest();
		request.tournamentId = _tournamentId;
		request.matchId = _matchId;
		request.prizeId = _awardedPrizeId;
		GetClaimPrizeResponse response = Call<GetClaimPrizeResponse>(DuelsServer.TournamentServer.ClaimPrize, request);
		// Only a coin amount above 0 is added; a real-world prize or a refused claim adds nothing,
		// yet the next finished tournament is still requested.
		if (response != null && response.coins > 0)
		{
			BigInteger coins = response.coins;
			CurrencyManager.AddCurrency(coins);
		}

		ShowNextRecentTournament();
	}

	public void CloseRecentTournamentDetails(string _tournamentId, string _matchId)
	{
		DuelsRequest request = new DuelsRequest();
		request.tournamentId = _tournamentId;
		request.matchId = _matchId;
		Call<GetCommonResponse>(DuelsServer.TournamentServer.CloseTournament, request);

		ShowNextRecentTournament();
	}

	public string GetClaimOrCloseText(bool _hasPrize)
	{
		// One of two localized strings, chosen by whether there is a prize.
		return LocManager.instance.Get(_hasPrize ? 76 : 98);
	}

	//--- Featured tournaments and prizes

	public bool IsFeaturedTournament(string _title)
	{
		return !string.IsNullOrEmpty(_title) && featuredTitles.Contains(_title);
	}

	public bool IsRealWorldPrize(GetCommonResponse_PrizeBundle _prizeBundle)
	{
		return GetRealWorldPrize(_prizeBundle) != null;
	}

	public FeaturedPrizeInfo GetFeaturedPrizeInfo(GetCommonResponse_PrizeBundle _prizeBundle)
	{
		GetCommonResponse_Prize prize = GetRealWorldPrize(_prizeBundle);
		if (prize == null)
		{
			return null;
		}

		FeaturedPrizeInfo info = new FeaturedPrizeInfo();
		info.prizeId = prize.prizeId;
		info.title = prize.title;
		info.storePageUrl = prize.storePageUrl;
		return info;
	}

	private GetCommonResponse_Prize GetRealWorldPrize(GetCommonResponse_PrizeBundle _prizeBundle)
	{
		if (_prizeBundle == null || _prizeBundle.prizeIds == null)
		{
			return null;
		}

		for (int i = 0; i < _prizeBundle.prizeIds.Length; ++i)
		{
			GetCommonResponse_Prize prize;
			// Returns the first prize in bundle order that is known and of kind "realWorld"; ids
			// not yet seen by RememberPrizes are skipped, so a bundle resolves only after an
			// answer listed its prizes.
			if (prizes.TryGetValue(_prizeBundle.prizeIds[i], out prize) && prize.kind == "realWorld")
			{
				return prize;
			}
		}
		return null;
	}

	private void RememberPrizes(GetCommonResponse_Prize[] _prizes)
	{
		for (int i = 0; i < _prizes.Length; ++i)
		{
			prizes[_prizes[i].prizeId] = _prizes[i];
		}
	}

	//--- Images

	// A texture the scene registered under that name; an unknown name leaves the image blank.
	public void GetImageByName(RawImage _image, string _name)
	{
		if (_image == null)
		{
			return;
		}

		Texture texture = null;
		// Null entries are skipped and the loop stops at the first match; no match sets the
		// texture to null, clearing any earlier one.
		for (int i = 0; i < images.Length && texture == null; ++i)
		{
			if (images[i] != null && images[i].name == _name)
			{
				texture = images[i];
			}
		}
		_image.texture = texture;
	}

	// Downloads the image; until it arrives, and when the download fails, the image is blank.
	public void GetImageFromURL(RawImage _image, string _url)
	{
		if (_image == null)
		{
			return;
		}

		// Cleared first so a previous texture is not shown while the new one downloads.
		_image.texture = null;
		// Coroutines cannot start on an inactive object, so then no download starts and the image
		// stays blank.
		if (!string.IsNullOrEmpty(_url) && isActiveAndEnabled)
		{
			StartCoroutine(DownloadImage(_image, _url));
		}
	}

	private IEnumerator DownloadImage(RawImage _image, string _url)
	{
		// The using block disposes the request when the coroutine ends.
		using (UnityWebRequest request = UnityWebRequest.Get(_url))
		{
			yield return request.SendWebRequest();

			if (request.isNetworkError || request.isHttpError)
			{
				Debug.LogWarning("Duels: image " + _url + " failed: " + request.error);
			}
			else if (_image != null)
			{
				// The 2x2 size is only a start; LoadImage resizes the texture to the decoded
				// picture, and if decoding fails the image stays blank.
				Texture2D texture = new Texture2D(2, 2);
				if (texture.LoadImage(request.downloadHandler.data))
				{
					_image.texture = texture;
				}
			}
		}
	}

	//--- Shared helpers

	public static void SetAnimatedButtonState(Button _button, bool _active)
	{
		if (_button == null)
		{
			return;
		}

		_button.interactable = _active;
		Animator buttonAnimator = _button.GetComponent<Animator>();
		if (buttonAnimator != null)
		{
			// The animator's "Inactive" bool mirrors the button, true when it cannot be pressed.
			buttonAnimator.SetBool("Inactive", !_active);
		}
	}

	// "1d 4h", "3h 20m", "5m 10s" or "10s" until _end, from now.
	public static string FormatTimeLeft(DateTime _end)
	{
		// A UTC time is converted to local; Local and Unspecified times are used as given.
		DateTime end = _end.Kind == DateTimeKind.Utc ? _end.ToLocalTime() : _end;
		TimeSpan left = end - DateTime.Now;
		// DateTime.MinValue, which ParseDate returns for an unreadable date, always lands here as
		// "Ended".
		if (left <= TimeSpan.Zero)
		{
			return "Ended";
		}
		// With 1 day 4 hours 30 minutes left this gives "1d 4h": each branch shows two units and
		// drops the smaller ones.
		if (left.TotalDays >= 1)
		{
			return left.Days + "d " + left.Hours + "h";
		}
		if (left.TotalHours >= 1)
		{
			return left.Hours + "h " + left.Minutes + "m";
		}
		if (left.TotalMinutes >= 1)
		{
			return left.Minutes + "m " + left.Seconds + "s";
		}
		return left.Seconds + "s";
	}

	private static void ClearChildren(Transform _parent)
	{
		while (_parent.childCount > 0)
		{
			// The last child is removed first; DestroyImmediate lowers childCount at once, which
			// is what lets this loop end.
			DestroyImmediate(_parent.GetChild(_parent.childCount - 1).gameObject);
		}
	}

	// Sends a request (with the player's id and name) and reads the answer; null when the server
	// refused it or could not be read.
	private static T Call<T>(Func<string, string> _method, DuelsRequest _request) where T : GetCommonResponse
	{
		// Set on every call, replacing whatever the caller put in these two fields.
		_request.playerId = PlayerId;
		_request.playerName = PlayerName;
		try
		{
			// The request is written with JsonUtility, passed to the server method, and the reply
			// parsed into T; exceptions from either step are caught below.
			T response = JsonUtility.FromJson<T>(_method(JsonUtility.ToJson(_request)));
			if (response != null && response.success)
			{
				return response;
			}
			// Method.Name names the server method in the log; a reply with success false logs its
			// error text.
			Debug.LogWarning("Duels: " + _method.Method.Name + " failed: " + (response != null ? response.error : "no answer"));
		}
		catch (Exception e)
		{
			Debug.LogWarning("Duels: " + _method.Method.Name + " failed: " + e.Message);
		}
		return null;
	}

	//--- Server requests and answers

	[Serializable]
	public class DuelsRequest
	{
		/// <summary>
		/// One request shape serves every call; each caller fills only the fields its method needs.
		/// </summary>
		public string playerId;
		public string playerName;
		public string tournamentId;
		public string matchId;
		public int score;
		public string prizeId;
	}

	[Serializable]
	public class GetCommonResponse
	{
		public bool success;
		public string error;
	}

	[Serializable]
	public class GetCommonResponse_PrizeBundle
	{
		public int rankFrom;
		public int rankTo;
		public string title;
		public string description;
		public string[] prizeIds;
		public string imageUrl;
	}

	// kind is "coins" (coins is the amount) or "realWorld".
	[Serializable]
	public class GetCommonResponse_Prize
	{
		public string prizeId;
		public string kind;
		public int coins;
		public string title;
		public string storePageUrl;
	}

	[Serializable]
	public class FeaturedPrizeInfo
	{
		public string prizeId;
		public string title;
		public string storePageUrl;
	}

	[Serializable]
	public class GetTournamentListResponse : GetCommonResponse
	{
		public GetTournamentListResponse_Tournament[] tournaments = new GetTournamentListResponse_Tournament[0];
		/// <summary>
		/// Both arrays start empty; RefreshTournamentList loops over them without a null check.
		/// </summary>
		public GetCommonResponse_Prize[] prizes = new GetCommonResponse_Prize[0];
	}

	[Serializable]
	public class GetTournamentListResponse_PrizeBundle : GetCommonResponse_PrizeBundle
	{
	}

	[Serializable]
	public class GetTournamentListResponse_Tournament
	{
		public string tournamentId;
		public string title;
		public string subtitle;
		public string imageUrl;
		public string gameType;
		public bool featured;
		public string startDate;
		public string endDate;
		public GetTournamentListResponse_PrizeBundle[] prizeBundles = new GetTournamentListResponse_PrizeBundle[0];
		// 0 until the player has a score here.
		public int playerRank;

		public DateTime GetStartDate()
		{
			return ParseDate(startDate);
		}

		public DateTime GetEndDate()
		{
			return ParseDate(endDate);
		}

		public MinigameType GetGameType()
		{
			MinigameType type;
			// Enum.TryParse here is case-sensitive, so "bossbattle" falls back to Normal, while a
			// numeric string such as "3" parses to that value.
			return Enum.TryParse(gameType, out type) ? type : MinigameType.Normal;
		}
	}

	[Serializable]
	public class GetStartMatchResponse : GetCommonResponse
	{
		public string matchId;
		public string tournamentId;
	}

	[Serializable]
	public class GetMatchLeaderboardResponse : GetCommonResponse
	{
		public GetMatchLeaderboardResponse_LeaderboardItem[] leaderboard = new GetMatchLeaderboardResponse_LeaderboardItem[0];
	}

	[Serializable]
	public class GetMatchLeaderboardResponse_LeaderboardItem
	{
		public string playerId;
		public string playerName;
		public int rank;
		public int score;
	}

	[Serializable]
	public class GetRecentMatchesResponse : GetCommonResponse
	{
		public GetMatchDetailsResponse[] matches = new GetMatchDetailsResponse[0];
		public GetCommonResponse_Prize[] prizes = new GetCommonResponse_Prize[0];
	}

	[Serializable]
	public class GetMatchDetailsResponse
	{
		public string matchId;
		public GetMatchDetailsResponse_TournamentDetails tournament;
		public int playerRank;
		// Without a prize the bundle comes as an empty object.
		public bool wonPrize;
		public GetCommonResponse_PrizeBundle prizeBundle;
		public string awardedPrizeId;
	}

	[Serializable]
	public class GetMatchDetailsResponse_TournamentDetails
	{
		public string tournamentId;
		public string title;
		public string subtitle;
		public string imageUrl;
		public string gameType;
		public bool featured;
	}

	[Serializable]
	public class GetClaimPrizeResponse : GetCommonResponse
	{
		public int coins;
	}

	// Server dates are UTC in round-trip format; the screens get local time.
	private static DateTime ParseDate(string _text)
	{
		DateTime date;
		// RoundtripKind reads a trailing "Z" as UTC; a string without a zone is Unspecified, which
		// ToLocalTime also treats as UTC.
		if (DateTime.TryParse(_text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date))
		{
			return date.ToLocalTime();
		}
		// An unreadable or null string gives DateTime.MinValue.
		return DateTime.MinValue;
	}
}
