// Stand-in for the Duels tournament server the game's DuelsManager talks to (a web service that
// can't be had here). An in-process service: each method takes a JSON request and answers JSON
// on the caller's thread, shaped as DuelsManager's request/response classes. It serves the
// tournaments of a data file (Tournaments.json beside it), keeps the scores submitted to it (best
// per player per tournament) and ranks them with the data file's rival scores. Submitted scores,
// open matches and the server's first start live in a state file (duels_server.json beside the
// save), so tournaments keep running across starts. Tournament times are offsets in hours from
// that first start; a tournament with repeatEveryHours > 0 runs again every so many hours, each
// run with its own id "<id>#<run>".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace DuelsServer
{
    public static class TournamentServer
    {
        static DataFile data;
        static ServerState state;

        static DateTime UtcNow() { return DateTime.UtcNow; }

        // ---------------- API ----------------

        /// <summary>{playerId} → {success, error, tournaments[], prizes[]}: the tournaments open now.</summary>
        public static string GetTournamentList(string _requestJson)
        {
            Request request = Parse(_requestJson);
            Load();
            DateTime now = UtcNow();
            TournamentListResponse response = new TournamentListResponse { success = true, prizes = data.prizes.ToArray() };
            foreach (TournamentDef def in data.tournaments)
            {
                Run run = OpenRun(def, now);
                if (run == null)
                {
                    continue;
                }
                List<Ranked> ranking = Rank(run);
                Ranked own = ranking.FirstOrDefault(r => r.playerId == request.playerId);
                response.tournaments.Add(new Tournament
                {
                    tournamentId = run.id, title = def.title, subtitle = def.subtitle, imageUrl = def.imageUrl,
                    gameType = def.gameType, featured = def.featured, startDate = Format(run.start), endDate = Format(run.end),
                    prizeBundles = def.prizeBundles.ToArray(),
                    playerRank = own != null ? own.rank : 0,
                });
            }
            return JsonUtility.ToJson(response);
        }

        /// <summary>{tournamentId} → {success, error, matchId, tournamentId}: opens a match in a running tournament.</summary>
        public static string StartMatch(string _requestJson)
        {
            Request request = Parse(_requestJson);
            Load();
            DateTime now = UtcNow();
            Run run = FindRun(request.tournamentId);
            if (now >= run.end)
            {
                return Error(new StartMatchResponse(), "tournament not open");
            }
            MatchState match = new MatchState { matchId = Guid.NewGuid().ToString("N"), tournamentId = run.id };
            state.matches.Add(match);
            Save();
            return JsonUtility.ToJson(new StartMatchResponse { success = true, matchId = match.matchId, tournamentId = run.id });
        }

        /// <summary>{playerId, playerName, matchId, score} → {success, error}: ends a match with its score.</summary>
        public static string SubmitScore(string _requestJson)
        {
            Request request = Parse(_requestJson);
            Load();
            MatchState match = state.matches.First(m => m.matchId == request.matchId);
            state.matches.Remove(match);
            EntryState entry = FindEntry(request.playerId, match.tournamentId);
            if (entry == null)
            {
                entry = new EntryState { tournamentId = match.tournamentId, playerId = request.playerId, score = int.MinValue };
                state.entries.Add(entry);
            }
            entry.playerName = request.playerName;
            if (request.score > entry.score)
            {
                entry.score = request.score;
                entry.matchId = match.matchId;
                entry.submittedUtc = Format(UtcNow());
            }
            Save();
            return JsonUtility.ToJson(new Response { success = true });
        }

        /// <summary>{tournamentId} → {success, error, leaderboard[]}: every score, ranked.</summary>
        public static string GetLeaderboard(string _requestJson)
        {
            Request request = Parse(_requestJson);
            Load();
            LeaderboardResponse response = new LeaderboardResponse { success = true };
            foreach (Ranked r in Rank(FindRun(request.tournamentId)))
            {
                response.leaderboard.Add(new LeaderboardItem { playerId = r.playerId, playerName = r.playerName, rank = r.rank, score = r.score });
            }
            return JsonUtility.ToJson(response);
        }

        /// <summary>{playerId} → {success, error, matches[], prizes[]}: the player's ended tournaments not yet claimed or closed, oldest first.</summary>
        public static string GetFinishedTournaments(string _requestJson)
        {
            Request request = Parse(_requestJson);
            Load();
            DateTime now = UtcNow();
            List<KeyValuePair<DateTime, MatchDetails>> found = new List<KeyValuePair<DateTime, MatchDetails>>();
            foreach (EntryState entry in state.entries.Where(e => e.playerId == request.playerId && !e.resolved))
            {
                Run run = FindRun(entry.tournamentId);
                if (run == null || now < run.end)
                {
                    continue;
                }
                int rank = Rank(run).First(r => r.playerId == entry.playerId).rank;
                PrizeBundle bundle = BundleForRank(run.def, rank);
                found.Add(new KeyValuePair<DateTime, MatchDetails>(run.end, new MatchDetails
                {
                    matchId = entry.matchId, playerRank = rank,
                    tournament = new TournamentDetails { tournamentId = run.id, title = run.def.title, subtitle = run.def.subtitle, imageUrl = run.def.imageUrl, gameType = run.def.gameType, featured = run.def.featured },
                    wonPrize = bundle != null, prizeBundle = bundle,
                    awardedPrizeId = bundle != null && bundle.prizeIds != null && bundle.prizeIds.Length > 0 ? bundle.prizeIds[0] : "",
                }));
            }
            FinishedResponse response = new FinishedResponse { success = true, prizes = data.prizes.ToArray() };
            response.matches.AddRange(found.OrderBy(p => p.Key).Select(p => p.Value));
            return JsonUtility.ToJson(response);
        }

        /// <summary>{playerId, tournamentId} → {success, error, coins}: claims the prize the player's rank earned, once.</summary>
        public static string ClaimPrize(string _requestJson)
        {
            Request request = Parse(_requestJson);
            Load();
            string error;
            EntryState entry = FinishedEntry(request, out error);
            if (entry == null)
            {
                return Error(new ClaimResponse(), error);
            }
            Run run = FindRun(entry.tournamentId);
            PrizeBundle bundle = BundleForRank(run.def, Rank(run).First(r => r.playerId == entry.playerId).rank);
            string[] prizeIds = bundle.prizeIds != null ? bundle.prizeIds : new string[0];
            entry.resolved = true;
            Save();
            int coins = data.prizes.Where(p => prizeIds.Contains(p.prizeId) && p.kind == "coins").Sum(p => p.coins);
            return JsonUtility.ToJson(new ClaimResponse { success = true, coins = coins });
        }

        /// <summary>{playerId, tournamentId} → {success, error}: the ended tournament is not shown again.</summary>
        public static string CloseTournament(string _requestJson)
        {
            Request request = Parse(_requestJson);
            Load();
            string error;
            EntryState entry = FinishedEntry(request, out error);
            if (entry == null)
            {
                return Error(new Response(), error);
            }
            entry.resolved = true;
            Save();
            return JsonUtility.ToJson(new Response { success = true });
        }

        // ---------------- Tournaments and ranks ----------------

        class Run
        {
            public TournamentDef def;
            public string id;
            public DateTime start, end;
        }

        class Ranked
        {
            public string playerId, playerName;
            public int score, rank;
            public DateTime submitted;
        }

        static DateTime FirstStart { get { return ParseDate(state.firstStartUtc); } }

        static Run MakeRun(TournamentDef _def, long _index)
        {
            DateTime start = FirstStart.AddHours(_def.startHours + _index * _def.repeatEveryHours);
            return new Run { def = _def, id = _def.tournamentId + "#" + _index, start = start, end = start.AddHours(_def.durationHours) };
        }

        static Run OpenRun(TournamentDef _def, DateTime _now)
        {
            double hours = (_now - FirstStart).TotalHours - _def.startHours;
            long index = _def.repeatEveryHours > 0 ? (long)Math.Floor(hours / _def.repeatEveryHours) : 0;
            if (index < 0)
            {
                return null;
            }
            Run run = MakeRun(_def, index);
            return _now >= run.start && _now < run.end ? run : null;
        }

        static Run FindRun(string _id)
        {
            int hash = _id == null ? -1 : _id.LastIndexOf('#');
            long index;
            if (hash < 0 || !long.TryParse(_id.Substring(hash + 1), NumberStyles.None, CultureInfo.InvariantCulture, out index))
            {
                return null;
            }
            TournamentDef def = data.tournaments.FirstOrDefault(t => t.tournamentId == _id.Substring(0, hash));
            if (def == null || (def.repeatEveryHours <= 0 && index != 0))
            {
                return null;
            }
            return MakeRun(def, index);
        }

        // By score, high first; an equal score ranks by who got it first. Rivals count from the start.
        static List<Ranked> Rank(Run _run)
        {
            List<Ranked> all = _run.def.scores.Select(s => new Ranked { playerId = s.playerId, playerName = s.playerName, score = s.score, submitted = _run.start }).ToList();
            all.AddRange(state.entries.Where(e => e.tournamentId == _run.id)
                .Select(e => new Ranked { playerId = e.playerId, playerName = e.playerName, score = e.score, submitted = ParseDate(e.submittedUtc) }));
            all = all.OrderByDescending(r => r.score).ThenBy(r => r.submitted).ThenBy(r => r.playerId, StringComparer.Ordinal).ToList();
            for (int i = 0; i < all.Count; ++i)
            {
                all[i].rank = i + 1;
            }
            return all;
        }

        static PrizeBundle BundleForRank(TournamentDef _def, int _rank)
        {
            return _def.prizeBundles.FirstOrDefault(b => _rank >= b.rankFrom && _rank <= b.rankTo);
        }

        static EntryState FindEntry(string _playerId, string _tournamentId)
        {
            return state.entries.FirstOrDefault(e => e.playerId == _playerId && e.tournamentId == _tournamentId);
        }

        static EntryState FinishedEntry(Request _request, out string _error)
        {
            EntryState entry = FindEntry(_request.playerId, _request.tournamentId);
            _error = entry.resolved ? "already closed" : null;
            return _error == null ? entry : null;
        }

        // ---------------- Files ----------------

        static void Load()
        {
            if (data == null)
            {
                string path = Path.Combine(AppContext.BaseDirectory, "DuelsServer", "Tournaments.json");
                data = JsonUtility.FromJson<DataFile>(File.ReadAllText(path));
            }
            if (state == null)
            {
                string path = StatePath();
                if (File.Exists(path))
                {
                    try
                    {
                        state = JsonUtility.FromJson<ServerState>(File.ReadAllText(path));
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("Duels server: unreadable state file " + path + ", starting afresh: " + e.Message);
                    }
                }
                if (state == null || string.IsNullOrEmpty(state.firstStartUtc))
                {
                    state = new ServerState { firstStartUtc = Format(UtcNow()) };
                    Save();
                }
            }
        }

        // Beside the save: each player (and each test) has its own server.
        static string StatePath()
        {
            return Path.Combine(Application.persistentDataPath, "duels_server.json");
        }

        static void Save()
        {
            string path = Path.GetFullPath(StatePath());
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonUtility.ToJson(state, true));
        }

        static Request Parse(string _json)
        {
            return string.IsNullOrEmpty(_json) ? new Request() : JsonUtility.FromJson<Request>(_json);
        }

        static string Error(Response _response, string _error)
        {
            _response.success = false;
            _response.error = _error;
            return JsonUtility.ToJson(_response);
        }

        static string Format(DateTime _utc)
        {
            return _utc.ToString("o", CultureInfo.InvariantCulture);
        }

        static DateTime ParseDate(string _text)
        {
            return DateTime.Parse(_text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }
    }
}
