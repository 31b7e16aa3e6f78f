/*
 * Fills one leaderboard row from a leaderboard item and keeps that item readable through the
 * player property.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardListItem : MonoBehaviour
{
	public DuelsManager.GetMatchLeaderboardResponse_LeaderboardItem player
	{
		get;
		private set;
	}

	[SerializeField]
	private GameObject ownHierarchy;

	[SerializeField]
	private Text titleLabel;
	[SerializeField]
	private Text rankLabel;
	[SerializeField]
	private Text scoreLabel;

	public void Init(DuelsManager.GetMatchLeaderboardResponse_LeaderboardItem _player, bool _ownPlayer = false)
	{
		player = _player;

		// The own-player hierarchy is shown only when _ownPlayer is true and is explicitly hidden
		// otherwise, so a previous state never carries over.
		ownHierarchy.SetActive(_ownPlayer);

		titleLabel.text = player.playerName;
		rankLabel.text = player.rank.ToString();
		scoreLabel.text = player.score.ToString();
	}
}
