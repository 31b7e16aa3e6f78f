// Tournaments: the Duels panel's list with time left, a tournament's details and prizes, a match
// whose score goes to the server, the leaderboard, and a finished tournament's prize.
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class DuelsTests
    {
        // The Duels panel opened from the menu, on a tournament server that first started hours ago
        // and holds the given scores (state file entries) besides its rivals'.
        static Game Duels(double hoursAgo = 0, params string[] entries)
        {
            string prefs = Game.NewSave("\"ftueComplete\": 1, \"FirstPlayPopup\": 1, \"upgradesFTUEComplete\": 1, \"DuelsPlayerId\": \"mine01\"");
            string data = Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(prefs), "data")).FullName;
            File.WriteAllText(Path.Combine(data, "duels_server.json"),
                "{\"firstStartUtc\": \"" + DateTime.UtcNow.AddHours(-hoursAgo).ToString("o") + "\", \"entries\": [" + string.Join(",", entries) + "]}");
            var game = new Game(prefs);
            game.Run("tap UI_Splash.ProceedToGame", "tap PanelManager.SwitchToScreen MainMenu Duels");
            return game;
        }

        /// <summary>
        /// Builds one JSON entry of the server file, submitted now; the defaults are the player's
        /// own id mine01 and the name Player MINE that the leaderboard shows.
        /// </summary>
        static string Entry(string tournament, int score, string player = "mine01", string name = "Player MINE")
        {
            return "{\"tournamentId\": \"" + tournament + "\", \"playerId\": \"" + player + "\", \"playerName\": \"" + name + "\", \"score\": " + score
                + ", \"matchId\": \"m\", \"submittedUtc\": \"" + DateTime.UtcNow.ToString("o") + "\"}";
        }

        // A match of that tournament played until the round-over screen, which is returned; in a
        // boss battle the torch burns ghosts (god mode on) until a wave is passed.
        static string Match(Game game, string tournament, bool boss = false)
        {
            game.Run("tap " + tournament + "/TournamentListItem.TournamentSelected", "tap TournamentDetails.TournamentSelected");
            if (boss) game.Run("key G", "wait 12");
            // Up to 15 five-second holds until one wave is passed; the boss check in the condition
            // skips the loop for other matches.
            for (int i = 0; boss && i < 15 && !game.Screen().Contains("waves passed 1"); i++) game.Run("touch down 540 700", "wait 5", "touch up");
            if (boss) game.Run("key G");
            // Waits for the round-over screen and returns its text.
            return game.WaitFor(s => s.Contains("[EOR]"), 40);
        }

        static string OwnScore(Game game)
        {
            game.Run("tap TournamentDetails.ViewLeaderboard");
            // Takes the score from the row marked YOUR RANK; \r?\n accepts either line ending, and
            // no match gives an empty string.
            return Regex.Match(game.Screen(), @"Player: Player MINE\r?\n  Score: (\d+)\r?\n  Own: YOUR RANK").Groups[1].Value;
        }

        [Fact]
        public void TheListShowsTheOpenTournamentsWithTimeLeftAndADetailsPrizesByRankAndTheFeaturedMark()
        {
            using var game = Duels(0.5);
            string screen = game.Screen();
            // Opened half an hour ago, Night Cup has 6d 23h left, about seven days in all, while
            // Boss Blitz has 29 minutes and some seconds, about an hour in all.
            Assert.Matches(@"button night-cup#0 ""Night Cup"".*\r?\n  TimeLeft: 6d 23h", screen);
            Assert.Matches(@"button boss-blitz#0 ""Boss Blitz"".*\r?\n  TimeLeft: 29m \d+s", screen);

            game.Run("tap boss-rush#0/TournamentListItem.TournamentSelected");
            screen = game.Screen();
            // Boss Rush shows 2d 23h, so about three days, with prize tiers 1, 2 - 3 and 4 - 10.
            Assert.Matches(@"Title: Boss Rush\r?\n  TimeLeft: 2d 23h\r?\n  Prizes: PRIZES\r?\n  Rank: 1\r?\n  titleLabel: 1st Place[\s\S]*Rank: 2 - 3[\s\S]*Rank: 4 - 10", screen);
            Assert.DoesNotContain("FEATURED", screen);
            game.Run("tap night-cup#0/TournamentListItem.TournamentSelected");
            // Night Cup is featured, and its first prize has a Store button.
            Assert.Matches(@"Title: Night Cup\r?\n  Featured: FEATURED[\s\S]*Rank: 1\r?\n  button Store[\s\S]*Rank: 2 - 5", game.Screen());
        }

        [Fact]
        public void AMatchSendsItsWavesOrDistanceToTheServerAndTheRoundOverScreenReturnsToTheDuelsPanel()
        {
            using var game = Duels();
            string eor = Match(game, "boss-rush#0", true);
            // A boss match scores waves: the waves bonus count must be above zero, and it becomes
            // the leaderboard score.
            string waves = Regex.Match(eor, @"WAVES BONUS[\s\S]*Count: (\d+)").Groups[1].Value;
            Assert.NotEqual("0", waves);
            game.Run("tap UI_EOR.CollectCoins 0", "wait 2");
            // Collecting coins returns to the tournament's details on the Duels panel, not to the
            // menu.
            Assert.Matches(@"\[Duels\][\s\S]*\[TournamentDetails\]\r?\n  Title: Boss Rush", game.Screen());
            Assert.DoesNotContain("[MainMenu]", game.Screen());
            Assert.Equal(waves, OwnScore(game));

            // A Horde Dash match scores the metres run instead.
            string metres = Regex.Match(Match(game, "horde-dash#0"), @"Metres: (\d+)").Groups[1].Value;
            game.Run("tap UI_EOR.CollectCoins 0", "wait 2");
            Assert.Equal(metres, OwnScore(game));
        }

        [Fact]
        public void TheLeaderboardRanksByScoreThenWhoScoredFirstAndMarksTheOwnRow()
        {
            // Own 640 and a late 2000 join the server's rivals, and the order of the rows is
            // checked below.
            using var game = Duels(1, Entry("horde-dash#0", 640), Entry("horde-dash#0", 2000, "late", "Latecomer"));
            game.Run("tap horde-dash#0/TournamentListItem.TournamentSelected", "tap TournamentDetails.ViewLeaderboard");
            // Own and Pip tie at 640, and Pip, who scored first, ranks above.
            Assert.Matches(@"Rank: 1\s+Player: Latecomer\s+Score: 2000\s+Rank: 2\s+Player: GhostBuster99\s+Score: 1210\s+Rank: 3\s+Player: Pip\s+Score: 640\s+"
                + @"Rank: 4\s+Player: Player MINE\s+Score: 640\s+Own: YOUR RANK\s+Rank: 5\s+Player: Torchbearer\s+Score: 325\s+button Close", game.Screen());
        }

        [Fact]
        public void AFinishedTournamentShowsTheRankAndItsPrizeIsClaimedOnce()
        {
            string prefs;
            // 169 hours is seven days and one hour, so both tournaments holding the player's
            // scores are over when the panel opens.
            using (var game = Duels(169, Entry("night-cup#0", 9999), Entry("horde-dash#0", 700)))
            {
                prefs = game.PrefsFile;
                Assert.Matches(@"Header: TOURNAMENT OVER\s+Title: Horde Dash\s+YourRank: 2\s+titleLabel: 2nd - 5th Place[\s\S]*button Close ""CLAIM""", game.Screen());
                game.Run("tap RecentTournamentPopup.DismissAndClaimPrizeIfAny");
                // Claiming Horde Dash's 2nd-5th place prize pays 250 coins.
                Assert.Contains("BigIntCoins = 250", game.Prefs());
                // Night Cup's popup follows, at rank 1, with a Store button.
                Assert.Matches(@"Title: Night Cup\s+YourRank: 1\s+Rank: 1\s+button Store[\s\S]*button Close ""CLAIM""", game.Screen());
                game.Run("tap RecentTournamentPopup.DismissAndClaimPrizeIfAny");
                Assert.DoesNotContain("TOURNAMENT OVER", game.Screen());
            }
            using var again = new Game(prefs);
            again.Run("tap UI_Splash.ProceedToGame", "tap PanelManager.SwitchToScreen MainMenu Duels");
            Assert.DoesNotContain("TOURNAMENT OVER", again.Screen());
            // A second start shows neither popup again, and the coins stay at 250, paid once.
            Assert.Contains("BigIntCoins = 250", again.Prefs());
        }
    }
}
