// The miniboss fight at the graveyard and the minigames (boss battle, horde).
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class MinibossTests
    {
        // The menu shows the minigames' buttons once the upgrades' tutorial is done.
        const string Events = "\"upgradesFTUEComplete\": 1";

        // Holds the torch in bursts (it runs flat when held) until the screen shows what is awaited.
        static string TorchUntil(Game game, string awaited)
        {
            // Checks the screen before any burst, so no torch is used if the awaited text is
            // already shown.
            string screen = game.Screen();
            // At most 15 bursts of 5 seconds each, about 75 seconds of fighting. The screen is
            // returned either way, so the caller's assertion reports a fight that did not
            // progress.
            for (int i = 0; i < 15 && !screen.Contains(awaited); i++)
            {
                game.Run("touch down 540 700", "wait 5", "touch up");
                screen = game.Screen();
            }
            return screen;
        }

        /// <summary>
        /// Reads the follow camera's local height through the game's objects, a value the screen
        /// does not show.
        /// </summary>
        static float CameraHeight(Game game) { return (float)game.Value("CameraRig.Instance.followCam.transform.localPosition.y"); }

        [Fact]
        public void TheGraveyardStartsAFightOfWavesAndTheRunGoesOnAfterIt()
        {
            using var game = Game.Returning(Events);
            // key G and 47 seconds of walking bring the run to the graveyard, at a distance in the
            // 180s.
            game.Run("tap UI_Splash.ProceedToGame", "tap UI_MainMenu.StartGame", "key G", "wait 47");
            string screen = game.Screen();
            Assert.StartsWith("== MiniBoss", screen);
            // While the fight runs, no obstacle kits are active.
            Assert.Equal(0, game.Value("ObsKitSpawner.Instance.activeKits.Count"));
            // The run starts the fight with 0 waves passed, and the miniboss's distance ahead is
            // on the same line.
            Assert.Matches(@"world: 18\dm.*, miniboss [\d.]+m ahead, waves passed 0\r?\n\[", screen);
            game.Run("wait 4");
            // Four seconds into the fight, the camera sits at height 11, higher than the 8 it
            // returns to afterwards.
            Assert.Equal(11f, CameraHeight(game));
            Assert.Matches(@"waves passed 0\r?\n  Ghost", game.Screen());

            // Two waves are first awaited in the fight. The torch is then held until the run
            // itself returns to InGame.
            Assert.Contains("waves passed 2", TorchUntil(game, "waves passed 2"));
            Assert.StartsWith("== InGame", TorchUntil(game, "== InGame"));
            game.Run("wait 3");
            // Three seconds after the run returns to InGame, the wave count reads 3.
            Assert.Equal(3, game.Value("MinibossManager.wavesPassed"));
            Assert.Equal(8f, CameraHeight(game));
            // Three obstacle kits are active again once the fight is over.
            Assert.Equal(3, game.Value("ObsKitSpawner.Instance.activeKits.Count"));
            screen = game.Screen();
            Assert.DoesNotContain("miniboss", screen);
            // The miniboss line is gone, and the next thing ahead is shown by name with its
            // distance, which can be negative.
            Assert.Matches(@"world: 2\d\dm.*\r?\n  \w+ -?[\d.]+m ahead", screen);
        }

        [Fact]
        public void DyingInTheFightEndsTheRunWithTheWavesPassedOnTheRoundOverScreenAndMarker()
        {
            using var game = Game.Returning(Events);
            // This fight is reached from the menu's minigame button. It is at the graveyard after
            // 12 seconds rather than the 47 a normal run takes.
            game.Run("tap UI_Splash.ProceedToGame", "tap MinigameNotifier.StartMinigame", "key G", "wait 12");
            TorchUntil(game, "waves passed 1");
            // The second key G comes before the 15-second wait, after which the screen reads
            // GameOver.
            game.Run("key G", "wait 15");
            string screen = game.Screen();
            Assert.StartsWith("== GameOver", screen);
            // In this fight the death marker is labelled with the waves passed rather than metres.
            Assert.Contains("marker \"1 Wave\"", screen);
            Assert.Contains("Title: WAVES BONUS", screen);
            Assert.Contains("Count: 1", screen);
        }

        [Fact]
        public void TheBossBattleStartsAtTheGraveyardWithItsUpgradesAndPaysForTheWaves()
        {
            // The damage upgrade is stored as JSON inside a string pref, so its quotes are escaped
            // twice, once for the string and once for the C# literal.
            using var game = Game.Returning(Events + ", \"PlayerUpgrades\": \"{\\\"damageCounter\\\":2}\"");
            game.Run("tap UI_Splash.ProceedToGame");
            // The player's own damage multiplier is kept so it can be compared once the battle is
            // over.
            object own = game.Value("Player.Instance.upgradeSystem.DamageMultiplier");
            game.Run("tap MinigameNotifier.StartMinigame");
            // The boss battle sets kit difficulty Two and a damage multiplier different from the
            // player's own.
            Assert.Equal("Two", game.Value("DesignManager.Instance.globalKitDifficulty").ToString());
            Assert.NotEqual(own, game.Value("Player.Instance.upgradeSystem.DamageMultiplier"));
            game.Run("key G", "wait 12");
            Assert.StartsWith("== MiniBoss", game.Screen());

            TorchUntil(game, "waves passed 2");
            game.Run("key G", "wait 15");
            string screen = game.Screen();
            // Two waves passed are counted on the result screen and pay a nonzero amount.
            Assert.Contains("Count: 2", screen);
            string earned = Regex.Match(screen, @"youEarnedText: (\d+)").Groups[1].Value;
            Assert.NotEqual("0", earned);

            game.Run("tap UI_EOR.CollectCoins 0", "wait 2");
            screen = game.Screen();
            Assert.StartsWith("== Menu", screen);
            // On a new save, the menu's coin count equals what the battle paid.
            Assert.Contains("Coins: " + earned, screen);
            Assert.Contains("Torch damage: 30.0%", screen);
            // After collecting, the player's own damage multiplier is back, and the menu shows
            // torch damage at 30.0%.
            Assert.Equal(own, game.Value("Player.Instance.upgradeSystem.DamageMultiplier"));
        }

        [Fact]
        public void TheHordeRunsWithItsUpgradesAndTheRoundOverScreenShowsTheDistance()
        {
            using var game = Game.Returning(Events);
            game.Run("tap UI_Splash.ProceedToGame");
            object own = game.Value("Player.Instance.upgradeSystem.DamageMultiplier");
            // The horde has its own minigame button, starts directly in a run, and uses difficulty
            // Three.
            game.Run("tap Horde/MinigameNotifier.StartMinigame");
            Assert.StartsWith("== InGame", game.Screen());
            Assert.Equal("Three", game.Value("DesignManager.Instance.globalKitDifficulty").ToString());
            Assert.NotEqual(own, game.Value("Player.Instance.upgradeSystem.DamageMultiplier"));

            // The horde ends within 30 seconds without key G.
            game.Run("wait 30");
            string screen = game.Screen();
            Assert.StartsWith("== GameOver", screen);
            string metres = Regex.Match(screen, @"world: (\d+)m").Groups[1].Value;
            Assert.NotEqual("0", metres);
            // The result screen reports the metres walked, the same figure as the world line.
            Assert.Contains("Metres: " + metres, screen);
        }
    }
}
