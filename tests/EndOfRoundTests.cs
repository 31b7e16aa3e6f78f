// After the run: the end-of-round screen, coins, restart, highscore and leaderboard, jackpot,
// share, unlocks offered, rate-me, the first purchase offer and the update popup.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace Tests
{
    public class EndOfRoundTests
    {
        // A run from the menu that a ghost ends, up to the end-of-round screen.
        static string Round(Game game, bool fromMenu = true)
        {
            // fromMenu is false for callers who are already in a run, after a restart or after
            // their own StartGame and key presses, so that no second StartGame tap is sent.
            if (fromMenu) game.Run("tap UI_MainMenu.StartGame");
            // Polls in half-second steps for up to 30 seconds. If no run ends in that time, the
            // screen comes back without [EOR], and the caller's later parse or assertion fails.
            return game.WaitFor(s => s.Contains("[EOR]"), 30);
        }

        static Game Menu(string prefs = null, string remote = null)
        {
            // The tutorial flags let the menu open straight onto StartGame. Extra prefs are JSON
            // members appended after a comma, so passing "\"GamesPlayed\": 2" adds a fourth member
            // to the save.
            var game = new Game(Game.NewSave("\"ftueComplete\": 1, \"FirstPlayPopup\": 1, \"upgradesFTUEComplete\": 1" + (prefs == null ? "" : ", " + prefs)), remote);
            game.Run("tap UI_Splash.ProceedToGame");
            return game;
        }

        /// <summary>
        /// int.Parse throws when the screen has no youEarnedText, so a missing end-of-round screen
        /// fails here.
        /// </summary>
        static int Earned(string screen) { return int.Parse(System.Text.RegularExpressions.Regex.Match(screen, @"youEarnedText: (\d+)").Groups[1].Value); }

        [Fact]
        public void CollectingPaysTheCoinsEarnedAndTheAdTriplesThem()
        {
            using var game = Menu();
            int earned = Earned(Round(game));
            Assert.True(earned > 0);
            // The 0 argument is passed through with the tap. Collecting leaves the end-of-round
            // screen for the main menu.
            game.Run("tap UI_EOR.CollectCoins 0", "wait 2");
            Assert.Contains("[MainMenu]", game.Screen());
            // The new save holds no coins before this, so the balance equals exactly what the
            // round earned.
            Assert.Contains("BigIntCoins = " + earned, game.Prefs());

            int second = Earned(Round(game));
            // The ad replaces the plain collect for the second round.
            game.Run("tap UI_EOR.PlayAdForDouble", "wait 2");
            // The first round's coins plus three times the second's: with 12 earned first and 5
            // second, the prefs read BigIntCoins = 27.
            Assert.Contains("BigIntCoins = " + (earned + 3 * second), game.Prefs());
        }

        [Fact]
        public void RestartStartsANewRunInTheSecondRoundAsInTheFirst()
        {
            using var game = Menu();
            Round(game);
            // Restart goes from the end-of-round screen straight into a new run without passing
            // the menu. Repeating it checks that a restarted run can be restarted again.
            game.Run("tap UI_EOR.RestartGame", "wait 1");
            Assert.StartsWith("== InGame", game.Screen());
            Round(game, false);
            game.Run("tap UI_EOR.RestartGame", "wait 1");
            Assert.StartsWith("== InGame", game.Screen());
        }

        [Fact]
        public void ANewHighscoreIsSavedShownMarkedPostedAndTheDeathMarkerStaysWhereTheRunEnded()
        {
            using var game = Menu();
            string screen = Round(game);
            // The run's distance on the end-of-round screen is the score that every later check
            // compares against.
            int score = int.Parse(System.Text.RegularExpressions.Regex.Match(screen, @"world: (\d+)m").Groups[1].Value);
            // The death marker is labelled with that same distance, at the point where the run
            // ended.
            Assert.Contains("death marker \"" + score + "m\"", screen);
            game.Run("tap UI_EOR.CollectCoins 0", "wait 2");
            Assert.Contains("Best: " + score + "m", game.Screen());
            // The score is written to the save as HighScore once the coins are collected.
            Assert.Contains("HighScore = " + score, game.Prefs());
            game.Run("tap UI_MainMenu.OpenLeaderboards");
            Assert.Contains("[Leaderboard] leaderboard_distance: best " + score, game.Screen());
            // A new run shows the saved best both as HUD text and as a marker in the world.
            game.Run("tap UI_MainMenu.StartGame", "wait 0.5");
            Assert.Contains("highscoreText: " + score + "m", game.Screen());
            Assert.Contains("highscore marker \"" + score + "m\"", game.Screen());
        }

        [Fact]
        public void TheJackpotIsReadyAfterItsRoundsAndItsSpinPaysAMultiple()
        {
            using (var early = Menu())
                Assert.DoesNotContain("\"JACKPOT\"", Round(early));
            // With CurrentJackpot already at 4.0, one more round fills it, which the screen
            // reports as "1 of 1".
            using var game = Menu("\"CurrentJackpot\": 4.0");
            string screen = Round(game);
            Assert.Contains("JackpotProgress: 1 of 1", screen);
            int earned = Earned(screen);
            game.Run("tap UI_EOR.OpenJackpot", "wait 0.5", "tap UI_Jackpot.WatchAd", "wait 3");
            screen = game.Screen();
            int multiple = int.Parse(System.Text.RegularExpressions.Regex.Match(screen, @"jackpotResultText: x(\d+)").Groups[1].Value);
            // The spin's multiple is one of 2, 3 or 5.
            Assert.Contains(multiple, new[] { 2, 3, 5 });
            game.Run("tap UI_Jackpot.PopupOff", "wait 2");
            // Closing the popup pays the round's coins times the multiple, for example 40 × 3 =
            // 120. It also resets CurrentJackpot to 0.
            Assert.Contains("BigIntCoins = " + earned * multiple, game.Prefs());
            Assert.Contains("CurrentJackpot = 0", game.Prefs());
        }

        [Fact]
        public void TheJackpotFillsARoundAStartOverRestartsOfTheGame()
        {
            // One save file is shared by three separate program starts, so the progress seen in
            // each start comes from the saves written by the ones before it.
            string save = Game.NewSave("\"ftueComplete\": 1, \"FirstPlayPopup\": 1, \"upgradesFTUEComplete\": 1");
            foreach (string progress in new[] { "0.2", "0.4", "0.6" })
                using (var game = new Game(save))
                {
                    // No collect or restart happens here. Each start runs one round to its end,
                    // and disposing the Game writes the save.
                    game.Run("tap UI_Splash.ProceedToGame", "tap UI_MainMenu.StartGame");
                    // Each round adds 0.2, giving 0.2, 0.4 and 0.6 over the three starts.
                    Assert.Contains("JackpotProgress: " + progress + " of 1", game.WaitFor(s => s.Contains("JackpotProgress: " + progress), 30));
                }
        }

        [Fact]
        public void SharingHandsTheScreenshotToTheShareSheetAndPaysOnceUntilTheNextShareTime()
        {
            using var game = Menu();
            Round(game);
            // Sharing is tapped on the end-of-round screen, before any coins are collected.
            game.Run("tap ShareScreenButton.ShareScreenshot", "wait 0.5");
            string screen = game.Screen();
            Assert.Contains("[Share] I walked", screen);
            Assert.Contains("screenshot.png", screen);
            // Nothing has been collected yet, so any coins in the save are the share reward.
            int paid = int.Parse(System.Text.RegularExpressions.Regex.Match(game.Prefs(), @"BigIntCoins = (\d+)").Groups[1].Value);
            Assert.True(paid > 0);
            game.Run("tap ShareScreenButton.ShareScreenshot", "wait 0.5");
            // A second share straight away leaves the balance unchanged.
            Assert.Contains("BigIntCoins = " + paid, game.Prefs());

            // The next share time still reads on a phone whose region has changed since.
            game.Dispose();
            var culture = CultureInfo.CurrentCulture;
            // The German culture writes dates and numbers differently, so reading the stored share
            // time must not depend on the current culture. The original culture is restored in
            // finally, so other tests are not affected.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using var later = new Game(game.PrefsFile);
                later.Run("tap UI_Splash.ProceedToGame", "tap UI_MainMenu.StartGame");
                string shown = "";
                // Polls up to 60 times at 0.5 seconds each, that is 30 seconds, for the run to
                // end.
                for (int i = 0; i < 60 && !shown.Contains("[EOR]"); i++) shown = later.Run("wait 0.5", "screen");
                Assert.Contains("[EOR]", shown);
                Assert.DoesNotContain("exception", shown);
                later.Run("tap ShareScreenButton.ShareScreenshot", "wait 0.5");
                // The trailing newline makes the match exact, so a balance of 1500 cannot pass a
                // check for 150.
                Assert.Contains("BigIntCoins = " + paid + "\n", later.Prefs());
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void UnlocksOfTheRunAreOfferedOneAfterAnotherAndEquipPutsThemOn()
        {
            // A milestone at 20m with index 0 unlocks a character in this run. RateMeShown is set
            // so that no rate popup follows the unlock, unlike the next test.
            using var game = Menu("\"CurrentMilestoneValue\": 20, \"CurrentMilstone\": 0, \"RateMeShown\": 1");
            // The first key G and the 8 seconds carry the run past 20m. The second key G comes
            // before Round waits for the run to end.
            game.Run("tap UI_MainMenu.StartGame", "key G", "wait 8", "key G");
            Round(game, false);
            game.Run("tap UI_EOR.CollectCoins 0", "wait 2");
            Assert.Contains("NEW CHARACTER UNLOCKED", game.Screen());
            game.Run("tap PopupWindowUI.PopupConfirmed", "wait 0.5");
            // Confirming the popup equips the new character and adds it after character_default in
            // the unlocked list.
            Assert.Contains("CurrentCharacter = character_bat", game.Prefs());
            Assert.Contains("UnlockedCharacters = character_default;character_bat;", game.Prefs());
        }

        [Fact]
        public void TheRateMePopupFollowsAnUnlockAndLaterWaitsItsRounds()
        {
            const string unlockAt20 = "\"CurrentMilestoneValue\": 20, \"CurrentMilstone\": 0";
            // One round that unlocks the bat, ends, collects its coins and confirms the unlock.
            // The rate popup, if any, is what remains on screen.
            void UnlockRound(Game g)
            {
                g.Run("tap UI_MainMenu.StartGame", "key G", "wait 8", "key G");
                Round(g, false);
                g.Run("tap UI_EOR.CollectCoins 0", "wait 2", "tap PopupWindowUI.PopupConfirmed");
            }
            using (var game = Menu(unlockAt20))
            {
                UnlockRound(game);
                // On a save that has not yet unlocked a character or answered the rate popup, the
                // first unlock is followed by the rate popup.
                Assert.Contains("ENJOYING THE GAME?", game.Screen());
                game.Run("tap RateMePopup.RateMeLater");
                Assert.DoesNotContain("[Popups]", game.Screen());
                // Choosing later closes every popup and stores RateMeLater.
                Assert.Contains("RateMeLater = 1", game.Prefs());
            }
            // With RateMeLater set and only one game played, a further unlock does not ask again.
            using (var later = Menu(unlockAt20 + ", \"RateMeLater\": 1, \"GamesPlayed\": 1, \"FirstCharacterUnlocked\": 1"))
            {
                UnlockRound(later);
                Assert.DoesNotContain("ENJOYING", later.Screen());
            }
            // Its rounds passed, the popup asks again; NO leads to the feedback buttons, which send it and close.
            using var again = Menu(unlockAt20 + ", \"RateMeLater\": 1, \"GamesPlayed\": 10, \"FirstCharacterUnlocked\": 1");
            UnlockRound(again);
            // The screen lists the dislike button as a tappable command before it is tapped.
            Assert.Contains("(tap Dislike/GameObject.SetActive True)", again.Screen());
            again.Run("tap Dislike/GameObject.SetActive True");
            Assert.Contains("TOO MANY ADS", again.Screen());
            again.Run("tap RateMePopup.SendFeedback 1");
            Assert.DoesNotContain("[Popups]", again.Screen());
            // The sent list holds each analytics event as a name paired with its parameters.
            var sent = (List<KeyValuePair<string, IDictionary<string, object>>>)again.Value("UnityEngine.Analytics.Analytics.Sent");
            // Feedback option 1 is reported as Too_Many_Ads under the "Feedback:" key.
            Assert.Contains(sent, e => e.Key == "Feedback Given" && (string)e.Value["Feedback:"] == "Too_Many_Ads");
        }

        [Fact]
        public void TheFirstPurchaseOfferOpensAfterItsGamesAndBuyingItFailsUnpaid()
        {
            // With two games already played, this round's collect opens the offer.
            using var game = Menu("\"GamesPlayed\": 2");
            Round(game);
            game.Run("tap UI_EOR.CollectCoins 0", "wait 2");
            string screen = game.Screen();
            Assert.Contains("Title: SPECIAL OFFER", screen);
            // Only the timer's first digits are matched, so any second from 50 to 59 passes.
            Assert.Contains("Timer: 23:59:5", screen);
            game.Run("tap FirstPurchasePackage.PurchaseIAP", "wait 0.5");
            Assert.Contains("PURCHASE FAILED", game.Screen());
            // A failed purchase writes no FppPurchased flag to the save.
            Assert.DoesNotContain("FppPurchased", game.Prefs());
        }

        [Fact]
        public void TheInterstitialIsSkippedForAPlayerWhoBoughtTheFirstPurchase()
        {
            // Counts the ads shown whose name starts with "interstitial".
            int Interstitials(Game g) => ((System.Collections.IList)g.Value("Heyzap.HeyzapAds.Shown")).Cast<string>().Count(s => s.StartsWith("interstitial"));
            using (var game = Menu())
            {
                Round(game);
                game.Run("tap UI_EOR.CollectCoins 0", "wait 2");
                // A new save shows one interstitial after its first collect.
                Assert.Equal(1, Interstitials(game));
            }
            using var bought = Menu("\"FppPurchased\": 1");
            Round(bought);
            bought.Run("tap UI_EOR.CollectCoins 0", "wait 2");
            // With FppPurchased in the save, the same round and collect show none.
            Assert.Equal(0, Interstitials(bought));
        }

        [Fact]
        public void WithTheHalloweenFlagOnTheUpdatePopupShowsOnce()
        {
            // The settings are read from the copy in the test output's Resources folder, and only
            // the Halloween flag is changed.
            var settings = JsonNode.Parse(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Resources", "RemoteSettings.json")));
            settings["Halloween"] = true;
            // NewSave(null) creates a fresh empty folder without writing a prefs file, and
            // remote.json is written into it.
            string remote = Path.Combine(Path.GetDirectoryName(Game.NewSave(null)), "remote.json");
            File.WriteAllText(remote, settings.ToJsonString());
            using var game = Menu(null, remote);
            Round(game);
            game.Run("tap UI_EOR.CollectCoins 0", "wait 2");
            Assert.Contains("UPDATE AVAILABLE", game.Screen());
            // Cancelling the first popup is enough to keep it from coming back.
            game.Run("tap PopupWindowUI.PopupCancelled");
            // Round taps StartGame from the menu, where the collect has left the game.
            Round(game);
            game.Run("tap UI_EOR.CollectCoins 0", "wait 2");
            Assert.DoesNotContain("UPDATE AVAILABLE", game.Screen());
        }
    }
}
