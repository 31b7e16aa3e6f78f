// A run: walking and kits, the torch and its battery, steering, ghosts, game over and god mode,
// specials, milestones and pause.
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class RunTests
    {
        /// <summary>
        /// A returning player's run, begun from the menu. Prefs are extra JSON members for the
        /// save.
        /// </summary>
        static Game StartRun(string prefs = null)
        {
            var game = Game.Returning(prefs);
            game.Run("tap UI_Splash.ProceedToGame", "tap UI_MainMenu.StartGame");
            return game;
        }

        /// <summary>
        /// The distance may be negative, so the pattern accepts a leading minus.
        /// </summary>
        static int Distance(string screen) { return int.Parse(Regex.Match(screen, @"world: (-?\d+)m").Groups[1].Value); }
        static int Battery(string screen) { return int.Parse(Regex.Match(screen, @"battery (\d+)%").Groups[1].Value); }
        /// <summary>
        /// The path names an object. Its world z, the axis the player walks along, is read and
        /// converted from whatever numeric type the game returns.
        /// </summary>
        static float Z(Game game, string path) { return Convert.ToSingle(game.Value(path + ".transform.position.z")); }

        [Fact]
        public void ThePlayerWalksTheScoreRisesAndKitsAreRecycledBehind()
        {
            using var game = StartRun();
            // Each test here that is meant to survive the ghosts sends key G first. Without it, a
            // ghost ends the run within 15 seconds.
            game.Run("key G", "wait 1");
            string screen = game.Screen();
            Assert.Contains("[HUD]", screen);
            int start = Distance(screen);
            float firstKit = Z(game, "EnvKitSpawner.Instance.activeKits[0]");
            game.Run("wait 30");
            screen = game.Screen();
            int now = Distance(screen);
            // 30 seconds of walking adds more than 60m. The screen is passed as the failure
            // message.
            Assert.True(now > start + 60, screen);
            Assert.Contains("scoreText: " + now + "m", screen);
            // The first environment kit is now further along z than before, so kits left behind
            // have been moved forward.
            Assert.True(Z(game, "EnvKitSpawner.Instance.activeKits[0]") > firstKit);
            // The sixth active environment kit lies more than 40m ahead of the player's distance.
            Assert.True(Z(game, "EnvKitSpawner.Instance.activeKits[5]") > now + 40);
            Assert.True(Z(game, "ObsKitSpawner.Instance.activeKits[0]") > 10f);
        }

        [Fact]
        public void TheTorchDrainsWhileHeldRechargesWhenReleasedAndAnEmptyBatteryCoolsDown()
        {
            using var game = StartRun();
            game.Run("key G", "touch down 540 700", "wait 3");
            string screen = game.Screen();
            Assert.Contains("torch on", screen);
            int held = Battery(screen);
            // Three seconds of holding the torch leaves the battery between 70% and 90%.
            Assert.InRange(held, 70, 90);
            game.Run("touch up", "wait 3");
            Assert.Contains("torch off", game.Screen());
            // Released for 3 seconds, the torch is off and the battery is higher than it was while
            // held.
            Assert.True(Battery(game.Screen()) > held);

            // Another 16 seconds of holding empties the battery, which turns the torch off and
            // starts the cooldown.
            game.Run("touch down 540 700", "wait 16");
            screen = game.Screen();
            Assert.Contains("torch off, battery 0%", screen);
            Assert.True(Convert.ToSingle(game.Value("Player.Instance.torchCooldown")) > 0f);
            // Pressing again during the cooldown leaves the torch off.
            game.Run("touch up", "touch down 540 700");
            Assert.Contains("torch off", game.Screen());
        }

        [Fact]
        public void DraggingTurnsThePlayerEachWay()
        {
            using var game = StartRun();
            game.Run("key G", "touch down 540 700", "touch move 580 700", "wait 0.5");
            // A drag to the right gives a positive heading. The pattern needs a nonzero first
            // digit, so 0° fails.
            Assert.Matches(new Regex(@"heading [1-9]\d*°"), game.Screen());
            game.Run("touch move 500 700", "wait 0.5");
            // A drag back to the left of the start point gives a negative heading.
            Assert.Contains("heading -", game.Screen());
        }

        [Fact]
        public void TheBeamStunsAGhostAndKillsIt()
        {
            using var game = StartRun();
            game.Run("key G", "touch down 540 700");
            string screen = game.WaitFor(s => s.Contains("Stunned"), 10);
            Assert.Contains("Ghost", screen);
            screen = game.WaitFor(s => s.Contains("POP!"), 5);
            Assert.Contains("Text: POP!", screen);
            // Killing a ghost adds at least one to the first achievement's saved amount.
            Assert.True((int)game.Value("AchievementManager.AchievementsIterator[0].savedAmount") >= 1);
        }

        [Fact]
        public void AGhostThatReachesThePlayerEndsTheRunUnlessGodModeIsOn()
        {
            using (var god = StartRun())
            {
                // With key G, the run is still InGame after 15 seconds. Without it, the second run
                // reaches the end-of-round screen within that time.
                god.Run("key G", "wait 15");
                Assert.StartsWith("== InGame", god.Screen());
            }
            using var game = StartRun();
            string screen = game.WaitFor(s => s.Contains("[EOR]"), 15);
            Assert.StartsWith("== GameOver", screen);
            Assert.Contains("ROUND OVER", screen);
            // A run that a ghost ends counts as one game played in the save.
            Assert.Contains("GamesPlayed = 1", game.Prefs());
        }

        [Fact]
        public void BurningSpecialsPaysChestAndFairyCoinsAndGivesThePowerupForItsTime()
        {
            // DifficultyKit 2 is set in the save for this run.
            using var game = StartRun("\"DifficultyKit\": 2");
            game.Run("key G");
            bool powerup = false, fairy = false, chest = false;
            int coins = 0;
            // Stops once all three have been seen, or after 130 steps. A step lasts 1 second, or
            // 0.5 seconds when it presses or releases.
            for (int step = 0; step < 130 && !(powerup && fairy && chest); step++)
            {
                // The torch is pressed on each step that is a multiple of 20 and released 17 steps
                // later, so the battery is not run flat and into its cooldown.
                game.Run(step % 20 == 0 ? "touch down 540 700" : step % 20 == 17 ? "touch up" : "wait 0.5", "wait 0.5");
                string screen = game.Screen();
                // A powerup counts only while its name and a remaining time of at least 1 are both
                // on screen.
                powerup |= Regex.IsMatch(screen, @"powerup (CoinFrenzy|SuperCharge)") && Regex.IsMatch(screen, @"PowerupTime: [1-9]");
                int now = int.Parse(Regex.Match(screen, @"Coins: (\d+)").Groups[1].Value);
                // A fairy shows as a rise of exactly 20 coins between two screens, and a chest as
                // exactly 100. A rise that mixes both matches neither.
                fairy |= now - coins == 20;
                chest |= now - coins == 100;
                coins = now;
            }
            Assert.True(powerup && fairy && chest, "powerup " + powerup + ", fairy " + fairy + ", chest " + chest);
        }

        [Fact]
        public void PassingAMilestoneUnlocksItsItemsRaisesDifficultyAndTheNextRunStartsThere()
        {
            // A milestone at 20m with index 0 is passed within a few seconds of walking.
            using var game = StartRun("\"CurrentMilestoneValue\": 20, \"CurrentMilstone\": 0");
            game.Run("key G", "wait 8");
            string prefs = game.Prefs();
            Assert.Contains("UnlockedCharacters = character_default;character_bat;", prefs);
            Assert.Contains("CurrentMilstone = 1", prefs);
            // Passing it sets the next milestone to 1200m, raises DifficultyKit to 1 and stores
            // the new index.
            Assert.Contains("CurrentMilestoneValue = 1200", prefs);
            Assert.Contains("DifficultyKit = 1", prefs);
            Assert.Contains("nextCheckpointText: 1200m", game.Screen());
            // After returning to the menu a popup is shown and cancelled before StartGame is
            // tapped.
            game.Run("tap UI_Distance.PauseGame", "tap UI_Pause.ReturnToMenu", "wait 1", "tap PopupWindowUI.PopupCancelled", "tap UI_MainMenu.StartGame", "wait 0.5");
            // The next run starts between 500 and 505m rather than at the start.
            Assert.InRange(Distance(game.Screen()), 500, 505);
        }

        [Fact]
        public void PauseStopsTimeResumeGoesOnAndMenuEndsTheRun()
        {
            using var game = StartRun();
            game.Run("key G", "wait 2", "tap UI_Distance.PauseGame");
            string screen = game.Screen();
            Assert.StartsWith("== Paused", screen);
            Assert.Contains("[Pause]", screen);
            int at = Distance(screen);
            game.Run("wait 3");
            // While paused, 3 seconds of waiting leave the distance unchanged.
            Assert.Equal(at, Distance(game.Screen()));
            game.Run("tap UI_Pause.ResumeGame", "wait 2");
            Assert.True(Distance(game.Screen()) > at);
            game.Run("tap UI_Distance.PauseGame", "tap UI_Pause.ReturnToMenu", "wait 1");
            screen = game.Screen();
            // Returning to the menu from pause ends the run.
            Assert.StartsWith("== Menu", screen);
            Assert.Contains("[MainMenu]", screen);
        }
    }
}
