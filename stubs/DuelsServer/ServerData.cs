// Stand-in for the Duels tournament server: the shapes of its data file, its state file and its
// JSON requests and answers (the game reads the answers into DuelsManager's response classes,
// which have the same field names).
using System;
using System.Collections.Generic;

namespace DuelsServer
{
    // ---------------- Data file (Tournaments.json) ----------------

    [Serializable]
    public class DataFile
    {
        public List<Prize> prizes = new List<Prize>();
        public List<TournamentDef> tournaments = new List<TournamentDef>();
    }

    /// <summary>A prize a bundle names: kind "coins" (coins is the amount) or "realWorld".</summary>
    [Serializable]
    public class Prize
    {
        public string prizeId = "";
        public string kind = "";
        public int coins;
        public string title = "";
        public string storePageUrl = "";
    }

    [Serializable]
    public class TournamentDef
    {
        public string tournamentId = "";
        public string title = "";
        public string subtitle = "";
        public string imageUrl = "";
        /// <summary>A MinigameType name: BossBattle (score is waves) or Horde (score is distance).</summary>
        public string gameType = "";
        public bool featured;
        /// <summary>Hours from the server's first start.</summary>
        public double startHours;
        public double durationHours;
        /// <summary>0 runs once; otherwise a new run starts every so many hours.</summary>
        public double repeatEveryHours;
        public List<PrizeBundle> prizeBundles = new List<PrizeBundle>();
        /// <summary>Other players' scores, in every run.</summary>
        public List<RivalScore> scores = new List<RivalScore>();
    }

    [Serializable]
    public class PrizeBundle
    {
        public int rankFrom;
        public int rankTo;
        public string title = "";
        public string description = "";
        public string[] prizeIds = new string[0];
        public string imageUrl = "";
    }

    [Serializable]
    public class RivalScore
    {
        public string playerId = "";
        public string playerName = "";
        public int score;
    }

    // ---------------- State file (duels_server.json) ----------------

    [Serializable]
    public class ServerState
    {
        public string firstStartUtc = "";
        public List<EntryState> entries = new List<EntryState>();
        public List<MatchState> matches = new List<MatchState>();
    }

    /// <summary>A player's best score in one run of a tournament.</summary>
    [Serializable]
    public class EntryState
    {
        public string tournamentId = "";
        public string playerId = "";
        public string playerName = "";
        public int score;
        public string matchId = "";
        public string submittedUtc = "";
        /// <summary>Claimed or closed after the end: no longer listed as finished.</summary>
        public bool resolved;
    }

    /// <summary>A match started and not yet given a score.</summary>
    [Serializable]
    public class MatchState
    {
        public string matchId = "";
        public string tournamentId = "";
    }

    // ---------------- Requests and answers ----------------

    [Serializable]
    public class Request
    {
        public string playerId = "";
        public string playerName = "";
        public string tournamentId = "";
        public string matchId = "";
        public int score;
    }

    [Serializable]
    public class Response
    {
        public bool success;
        public string error = "";
    }

    [Serializable]
    public class TournamentListResponse : Response
    {
        public List<Tournament> tournaments = new List<Tournament>();
        public Prize[] prizes = new Prize[0];
    }

    [Serializable]
    public class Tournament
    {
        public string tournamentId = "";
        public string title = "";
        public string subtitle = "";
        public string imageUrl = "";
        public string gameType = "";
        public bool featured;
        /// <summary>UTC, ISO 8601 round-trip format.</summary>
        public string startDate = "";
        public string endDate = "";
        public PrizeBundle[] prizeBundles = new PrizeBundle[0];
        /// <summary>0 when the player has no score yet.</summary>
        public int playerRank;
    }

    [Serializable]
    public class StartMatchResponse : Response
    {
        public string matchId = "";
        public string tournamentId = "";
    }

    [Serializable]
    public class LeaderboardResponse : Response
    {
        public List<LeaderboardItem> leaderboard = new List<LeaderboardItem>();
    }

    [Serializable]
    public class LeaderboardItem
    {
        public string playerId = "";
        public string playerName = "";
        public int rank;
        public int score;
    }

    [Serializable]
    public class FinishedResponse : Response
    {
        public List<MatchDetails> matches = new List<MatchDetails>();
        public Prize[] prizes = new Prize[0];
    }

    [Serializable]
    public class MatchDetails
    {
        public string matchId = "";
        public TournamentDetails tournament = new TournamentDetails();
        public int playerRank;
        /// <summary>False: prizeBundle is empty (JSON has no null objects).</summary>
        public bool wonPrize;
        public PrizeBundle prizeBundle;
        public string awardedPrizeId = "";
    }

    [Serializable]
    public class TournamentDetails
    {
        public string tournamentId = "";
        public string title = "";
        public string subtitle = "";
        public string imageUrl = "";
        public string gameType = "";
        public bool featured;
    }

    [Serializable]
    public class ClaimResponse : Response
    {
        public int coins;
    }
}
