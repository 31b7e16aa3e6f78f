/*
 * Keeps the player's best distance on the game's leaderboard through Unity's Social API: signs the
 * local user in at Start, posts new highscores (GameManager) and opens the leaderboard screen
 * (UI_MainMenu). A call made before the sign-in has finished signs in first.
 */
using System;
using UnityEngine;

public class LeaderboardsManager : MonoBehaviour
{
    public static LeaderboardsManager instance;

    [SerializeField]
    private string leaderboardID = "leaderboard_distance";

    private void Awake()
    {
        if (!instance)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    private void Start()
    {
        Authenticate(null);
    }

    public void PostScore(int _score)
    {
        Authenticate(() =>
        {
            Social.ReportScore(_score, leaderboardID, success =>
            {
                if (!success)
                {
                    Debug.Log("Leaderboard: score " + _score + " was not posted");
                }
            });
        });
    }

    public void ShowLeaderboards()
    {
        Authenticate(Social.ShowLeaderboardUI);
    }

    private void Authenticate(Action _onSignedIn)
    {
        if (Social.localUser.authenticated)
        {
            if (_onSignedIn != null)
            {
                _onSignedIn();
            }
            return;
        }

        Social.localUser.Authenticate(success =>
        {
            if (!success)
            {
                Debug.Log("Leaderboard: sign-in failed");
                return;
            }

            if (_onSignedIn != null)
            {
                _onSignedIn();
            }
        });
    }
}
