// The start: splash, tutorial, main menu, saved progress, Back, settings and remote settings.
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        /// <summary>
        /// On a fresh save the splash comes first and the default character is already stored
        /// before any input, so the initial prefs are checked without advancing the game.
        /// </summary>
        [Fact]
        public void FirstStartShowsTheSplashThenTheTutorialRunOnce()
        {
            using var game = new Game();
            string screen = game.Screen();
            Assert.Contains("[Splash]", screen);
            Assert.Contains("CurrentCharacter = character_default", game.Prefs());

            // The one-second wait lets the splash hand over to the tutorial before the screen is
            // read.
            game.Run("tap UI_Splash.ProceedToGame", "wait 1");
            screen = game.Screen();
            Assert.StartsWith("== FTUE", screen);
            Assert.Contains("DRAG TO TURN", screen);
            // Three NextPanel taps move from the first panel to the last one, whose button reads
            // PLAY; a fourth tap leaves the tutorial.
            game.Run("tap UI_FTUE.NextPanel", "tap UI_FTUE.NextPanel", "tap UI_FTUE.NextPanel");
            Assert.Contains("\"PLAY\"", game.Screen());
            game.Run("tap UI_FTUE.NextPanel", "wait 1");
            Assert.StartsWith("== InGame", game.Screen());
            // The completion flag in prefs is what makes later starts skip the tutorial, which the
            // Returning tests rely on.
            Assert.Contains("ftueComplete = 1", game.Prefs());
        }

        [Fact]
        public void AfterTheTutorialTheSplashOpensTheMenuWithCoinsHighscoreAndOfflineRate()
        {
            // The save fields passed here are what the menu must echo back: 420 as the best
            // distance and 1234 as coins.
            using var game = Game.Returning("\"HighScore\": 420, \"BigIntCoins\": \"1234\"");
            game.Run("tap UI_Splash.ProceedToGame");
            string screen = game.Screen();
            Assert.StartsWith("== Menu", screen);
            Assert.Contains("[MainMenu]", screen);
            Assert.Contains("Best: 420m", screen);
            Assert.Contains("Coins: 1234", screen);
            // The pattern accepts any number of digits, since the offline rate is not fixed by the
            // given save.
            Assert.Matches(new Regex(@"OfflineCoins ""\d+/min"""), screen);
        }

        [Fact]
        public void ProgressAndSettingsLastFromOneStartToTheNext()
        {
            string save;
            using (var game = Game.Returning("\"BigIntCoins\": \"777\""))
            {
                // The prefs file path is kept so the second game can start from the state the
                // first one left, with the first block closing before the second opens.
                save = game.PrefsFile;
                // Each setting is changed once here so the second start can detect it by its
                // lasting effect.
                game.Run("tap UI_Splash.ProceedToGame", "tap PanelManager.SwitchToScreen MainMenu Settings",
                    "tap LocNotifier.ChangeLanguage 3", "tap UI_Settings.ToggleMute", "tap UI_Settings.ToggleHaptics");
            }
            using (var again = new Game(save))
            {
                again.Run("tap UI_Splash.ProceedToGame", "tap PanelManager.SwitchToScreen MainMenu Settings");
                string screen = again.Screen();
                Assert.Contains("Coins: 777", screen);
                // Index 3 is expected to select the language whose settings heading reads
                // EINSTELLUNGEN.
                Assert.Contains("EINSTELLUNGEN", screen);
                // Mute shows up as a global volume of 0 after the restart.
                Assert.Equal(0f, again.Value("AudioController.GetGlobalVolume()"));
                Assert.Equal(true, again.Value("GameManager.hapticsOff"));
            }
        }

        [Fact]
        public void BackOnTheMenuAsksToQuitAndNoKeepsTheGame()
        {
            using var game = Game.Returning();
            game.Run("tap UI_Splash.ProceedToGame", "key Escape");
            Assert.Contains("QUIT", game.Screen());
            // Cancelling must remove the whole popup layer, not just the quit text.
            game.Run("tap PopupWindowUI.PopupCancelled");
            Assert.DoesNotContain("[Popups]", game.Screen());
            // A second Back reopens the quit prompt, and confirming it sets the game's Quit flag.
            game.Run("key Escape", "tap PopupWindowUI.PopupConfirmed");
            Assert.True(game.Quit);
        }

        [Fact]
        public void BackOnSettingsTheStoreAndAchievementsReturnsToTheMenuWithoutAskingToQuit()
        {
            using var game = Game.Returning();
            game.Run("tap UI_Splash.ProceedToGame");
            // The same open, Back and check sequence runs for each of the three screens in turn.
            foreach (string open in new[] { "tap PanelManager.SwitchToScreen MainMenu Settings", "tap UI_MainMenu.OpenStore", "tap UI_MainMenu.OpenAchievements" })
            {
                // The half-second waits let each screen switch finish before the screen is read.
                game.Run(open, "wait 0.5");
                Assert.DoesNotContain("[MainMenu]", game.Screen());
                game.Run("key Escape", "wait 0.5");
                string screen = game.Screen();
                Assert.Contains("[MainMenu]", screen);
                // Back from these screens returns to the menu, and no quit prompt appears as it
                // does on the menu itself.
                Assert.DoesNotContain("QUIT", screen);
            }
        }

        [Fact]
        public void SettingsMuteHapticsAndLanguageChangeWhatTheyShow()
        {
            using var game = Game.Returning();
            game.Run("tap UI_Splash.ProceedToGame", "tap PanelManager.SwitchToScreen MainMenu Settings");
            Assert.Contains("\"MUTE\"", game.Screen());
            game.Run("tap UI_Settings.ToggleMute");
            // The button label flips to UNMUTE while muted, and the second toggle brings the
            // global volume back to 1.
            Assert.Contains("\"UNMUTE\"", game.Screen());
            Assert.Equal(0f, game.Value("AudioController.GetGlobalVolume()"));
            game.Run("tap UI_Settings.ToggleMute");
            Assert.Equal(1f, game.Value("AudioController.GetGlobalVolume()"));
            game.Run("tap UI_Settings.ToggleHaptics");
            Assert.Contains("HAPTICS:OFF", game.Screen());

            // One step forward from the starting language shows the French heading.
            game.Run("tap LocNotifier.ChangeToNextLanguage");
            Assert.Contains("PARAMÈTRES", game.Screen());
            // Two steps back from there land one before the starting language, which must show the
            // Arabic heading.
            game.Run("tap LocNotifier.ChangeToPreviousLanguage", "tap LocNotifier.ChangeToPreviousLanguage");
            Assert.Contains("الإعدادات", game.Screen());
        }

        [Fact]
        public void RestoringPurchasesRestoresNothingAndResetWipesTheSaveBackToTheSplash()
        {
            using var game = Game.Returning("\"BigIntCoins\": \"500\", \"UnlockedCharacters\": \"character_default;character_bat;\"");
            game.Run("tap UI_Splash.ProceedToGame", "tap PanelManager.SwitchToScreen MainMenu Settings", "tap UI_Settings.RestorePurchases", "wait 0.5");
            // Restore leaves the unlocked list exactly as saved and adds no FppPurchased entry.
            Assert.Contains("UnlockedCharacters = character_default;character_bat;", game.Prefs());
            Assert.DoesNotContain("FppPurchased", game.Prefs());

            game.Run("tap UI_Settings.ResetDataPopup");
            Assert.Contains("Are you sure", game.Screen());
            // Two seconds cover the confirmation and the return to the splash after the wipe.
            game.Run("tap PopupWindowUI.PopupConfirmed", "wait 2");
            string screen = game.Screen();
            Assert.Contains("[Splash]", screen);
            Assert.DoesNotContain("[Settings]", screen);
            string prefs = game.Prefs();
            // The trailing newline makes the match end right after the default character, so a
            // list that still held character_bat would fail.
            Assert.Contains("UnlockedCharacters = character_default;\n", prefs);
            Assert.Contains("BigIntCoins = 0", prefs);
            // With the tutorial flag gone, the next start runs the tutorial again.
            Assert.DoesNotContain("ftueComplete", prefs);
        }

        [Fact]
        public void RemoteSettingsReachTheirReaders()
        {
            using var game = Game.Returning();
            // Each value must equal what the remote settings supply at start-up, so changing a
            // remote value means updating these numbers.
            Assert.Equal(60f, game.Value("GameManager.Instance.adCooldown"));
            Assert.Equal(true, game.Value("GameManager.eventsActive"));
            Assert.Equal(6f, game.Value("DesignManager.Instance.powerupActiveTime"));
            Assert.Equal(1.2f, game.Value("DesignManager.remoteSensitivityMultiplier"));
            Assert.Equal(86400f, game.Value("FirstPurchasePackage.instance.fppTimer"));
        }
    }
}
