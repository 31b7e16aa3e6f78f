// Between runs: upgrades, coin texts, the store, achievements, offline coins, the owl and the
// tutorials.
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class BetweenRunsTests
    {
        /// <summary>
        /// Passes the prefs fragment (JSON members such as "BigIntCoins": "1000", or null) to
        /// Game.Returning and taps past the splash, so each test starts on the main menu.
        /// </summary>
        static Game Menu(string prefs = null)
        {
            var game = Game.Returning(prefs);
            game.Run("tap UI_Splash.ProceedToGame");
            return game;
        }

        // A finger dragged across the store's list: right to left shows the next item, left to right the previous.
        static void Swipe(Game game, bool toNext = true)
        {
            // Both drags run 500 pixels along one row, and the half-second wait comes before the
            // screen is read.
            game.Run(toNext ? "touch down 800 960" : "touch down 300 960", toNext ? "touch move 300 960" : "touch move 800 960", "touch up", "wait 0.5");
        }

        [Fact]
        public void BuyingAnUpgradeTakesItsCostRaisesLevelAndCostAndStrengthensTheNextRun()
        {
            // The upgrades tutorial is marked done so its overlay stays away, and 1000 coins cover
            // the first level.
            using var game = Menu("\"BigIntCoins\": \"1000\", \"upgradesFTUEComplete\": 1");
            string screen = game.Screen();
            Assert.Contains("upgradeCostText: 50", screen);
            Assert.Contains("upgradeAmountText: [1]", screen);
            game.Run("tap UI_Upgrades.PurchaseUpgrade");
            screen = game.Screen();
            // Worked: 1000 less the cost of 50 leaves 950, the level goes from 1 to 2 and the cost
            // doubles to 100.
            Assert.Contains("Coins: 950", screen);
            Assert.Contains("upgradeAmountText: [2]", screen);
            Assert.Contains("upgradeCostText: 100", screen);
            // The level is saved zero-based: level 2 is stored as damageCounter 1.
            Assert.Contains("\"damageCounter\":1", game.Prefs());
            game.Run("tap UI_MainMenu.StartGame");
            // One damage level gives the run a torch burn multiplier of 1.1, compared to three
            // decimals.
            Assert.Equal(1.1f, (float)game.Value("Player.Instance.TorchBurnMultiplier"), 3);
        }

        [Fact]
        public void AnAttributeAtItsMaximumCannotBeBoughtAndBadgesCountWhatTheWalletBuys()
        {
            // The nested PlayerUpgrades JSON is escaped twice, once for the C# literal and once as
            // a string inside the prefs; batteryLifeCounter 40 is shown as MAX on tab 2.
            using var game = Menu("\"BigIntCoins\": \"100000\", \"upgradesFTUEComplete\": 1, \"PlayerUpgrades\": \"{\\\"damageCounter\\\":0,\\\"batteryLifeCounter\\\":40,\\\"batteryLengthCounter\\\":0,\\\"criticalCounter\\\":0}\"");
            game.Run("tap UI_Upgrades.SetTabActive 2");
            string screen = game.Screen();
            Assert.Contains("upgradeAmountText: [MAX]", screen);
            Assert.Contains("\"UPGRADE\" (tap UI_Upgrades.PurchaseUpgrade) [disabled]", screen);
            // Run answers a tap on a disabled button with a reply starting "no active button".
            Assert.StartsWith("no active button", game.Run("tap UI_Upgrades.PurchaseUpgrade"));
            // Reads the Count printed under the damage tab; 100000 coins buy more than one damage
            // level.
            int damageBadge = int.Parse(Regex.Match(screen, @"DamageTab ""DAMAGE"".*\n  Count: (\d+)").Groups[1].Value);
            Assert.True(damageBadge > 1);
        }

        [Fact]
        public void CoinsKeepSmallAmountsWholeGiveLargeOnesTheirSuffixAndComeFromAnOldSaveOnce()
        {
            using (var small = Menu("\"BigIntCoins\": \"99999\""))
                Assert.Contains("Coins: 99999", small.Screen());
            // 123456789 shows as 123.45M: the millions are cut to two decimals, not rounded to
            // 123.46.
            using (var millions = Menu("\"BigIntCoins\": \"123456789\""))
                Assert.Contains("Coins: 123.45M", millions.Screen());
            using (var last = Menu("\"BigIntCoins\": \"2500000000000\""))
                Assert.Contains("Coins: 2.50T", last.Screen());
            // The coins of an older save are taken over once; spent down to nothing, they stay spent.
            using (var old = Menu("\"Coins\": \"500\""))
                Assert.Contains("Coins: 500", old.Screen());
            // With BigIntCoins already saved as 0, the old Coins value is not taken over again;
            // the newline keeps a longer amount starting with 0 from matching.
            using (var spent = Menu("\"Coins\": \"500\", \"BigIntCoins\": \"0\""))
                Assert.Contains("Coins: 0\n", spent.Screen());
        }

        [Fact]
        public void TheStoreShowsTorchesEquipsUnlockedItemsAndRefusesUnpaidPurchases()
        {
            using var game = Menu("\"UnlockedTorches\": \"torch_default;torch_candle;\"");
            game.Run("tap UI_MainMenu.OpenStore", "wait 0.5");
            Assert.Contains("characterNameText: EXPLORER", game.Screen());
            // State 1 switches the store to torches, and one swipe forward then shows the candle.
            game.Run("tap UI_Store.SwitchStoreState 1", "wait 0.5");
            Swipe(game);
            Assert.Contains("characterNameText: CANDLE", game.Screen());
            game.Run("tap UI_Store.SelectCharacter");
            Assert.Contains("CurrentTorch = torch_candle", game.Prefs());

            Swipe(game);
            Assert.Contains("UNLOCK AT 3000m", game.Screen());
            Swipe(game, false);
            Assert.Contains("characterNameText: CANDLE", game.Screen());
            // Three swipes from the candle reach an item sold by in-app purchase.
            Swipe(game);
            Swipe(game);
            Swipe(game);
            game.Run("tap UI_Store.PurchaseIAP", "wait 0.5");
            Assert.Contains("PURCHASE FAILED", game.Screen());
            // The trailing newline shows that nothing was added to the unlocked torches after the
            // failed purchase.
            Assert.Contains("UnlockedTorches = torch_default;torch_candle;\n", game.Prefs());
            Assert.Equal(false, game.Value("GameManager.IsSubscriptionActive"));

            // Confirming the failure popup and returning to the menu starts a run with the candle
            // torch equipped earlier.
            game.Run("tap PopupWindowUI.PopupConfirmed", "tap PanelManager.SwitchToScreen Store MainMenu", "tap UI_MainMenu.StartGame");
            // The run's first beam renderer holds the torch tint in its property block, which is
            // compared as text.
            Assert.Contains("0.700, 0.300", game.Value("Player.Instance.artParent.beamRenderers[0].m_PropertyBlock[_Tint]").ToString());
        }

        [Fact]
        public void RentingByAnAdUnlocksForTheRentTimeAndAnExpiredRentIsTakenBack()
        {
            using (var game = Menu())
            {
                game.Run("tap UI_MainMenu.OpenStore", "wait 0.5");
                Swipe(game);
                Assert.Contains("characterNameText: BAT", game.Screen());
                Swipe(game, false);
                Assert.Contains("characterNameText: EXPLORER", game.Screen());
                Swipe(game);
                game.Run("tap UI_Store.ShowRentAd");
                Assert.Contains("Watch an ad to use this character for 10:00?", game.Screen());
                game.Run("tap PopupWindowUI.PopupConfirmed", "wait 0.5");
                // Half a second after confirming the ad, the ten-minute rent shows 09:50 to 09:59
                // left, and the bat is the current character.
                Assert.Contains("Time Remaining: 09:5", game.Screen());
                Assert.Contains("CurrentCharacter = character_bat", game.Prefs());
            }
            // An end time one minute in the past, in DateTime's default string form, is saved
            // under rentCharacter plus the character id.
            string expired = DateTime.Now.AddMinutes(-1).ToString();
            using var later = Menu("\"CurrentCharacter\": \"character_bat\", \"CurrentTorch\": \"torch_default\", \"UnlockedCharacters\": \"character_default;character_bat;\", \"rentCharactercharacter_bat\": \"" + expired + "\"");
            string prefs = later.Prefs();
            // On load the expired rent is taken back: the default character is current again and
            // the bat leaves the unlocked list.
            Assert.Contains("CurrentCharacter = character_default", prefs);
            Assert.Contains("UnlockedCharacters = character_default;\n", prefs);
        }

        [Fact]
        public void AMetAchievementShowsItsBannerAndAlertAndClaimingPaysItsReward()
        {
            // Saved at 19 of 20 upgrades, the achievement is completed by the one purchase below.
            using var game = Menu("\"BigIntCoins\": \"1000\", \"upgradesFTUEComplete\": 1, \"ach_upgrade_item\": \"{\\\"achievementState\\\":\\\"NotAchieved\\\",\\\"savedAmount\\\":19}\"");
            game.Run("tap UI_Upgrades.PurchaseUpgrade");
            string screen = game.Screen();
            Assert.Contains("Achievement: Buy 20 upgrades", screen);
            Assert.True((bool)game.Value("UIManager.Instance.ui_MainMenu.achievementAlert.activeSelf"));
            game.Run("tap UI_MainMenu.OpenAchievements", "wait 0.5");
            screen = game.Screen();
            Assert.Contains("Description: Buy 20 upgrades", screen);
            Assert.Contains("\"CLAIM\" (tap AchievementItem.ClaimReward)", screen);
            game.Run("tap AchievementItem.ClaimReward", "wait 1");
            // Worked: 1000 less the 50 upgrade is 950, and the claimed reward of 1000 makes 1950.
            Assert.Contains("Coins: 1950", game.Screen());
            // Disposed before a second Game opens the same prefs file to read back the achievement
            // state.
            game.Dispose();
            using var again = new Game(game.PrefsFile);
            Assert.Contains("ach_upgrade_item = {\"achievementState\":\"Achieved\"", again.Prefs());
        }

        [Fact]
        public void OfflineCoinsPayTheRateTimesTheMinutesAwayCappedAndTheAdTriplesThem()
        {
            string away = DateTime.Now.AddHours(-2).ToString("yyyyMMddHHmmss");
            using (var game = Menu("\"LastPlayedTime\": \"" + away + "\""))
            {
                game.Run("tap DisplayOfflineCoinsButton.DisplayOfflineCoins");
                // Two hours away is 120 minutes at one coin a minute, so 120.
                Assert.Contains("youEarnedText: 120", game.Screen());
                game.Run("tap UI_OfflineCoins.PlayAdForDouble", "wait 0.5");
                // The ad pays 120 × 3 = 360.
                Assert.Contains("BigIntCoins = 360", game.Prefs());
            }
            string longAway = DateTime.Now.AddDays(-2).ToString("yyyyMMddHHmmss");
            using var capped = Menu("\"LastPlayedTime\": \"" + longAway + "\"");
            capped.Run("tap DisplayOfflineCoinsButton.DisplayOfflineCoins", "tap UI_OfflineCoins.CollectCoins 0");
            // Two days are 2880 minutes, but the payout stops at 720, which is twelve hours at one
            // coin a minute.
            Assert.Contains("BigIntCoins = 720", capped.Prefs());
        }

        [Fact]
        public void TheOwlVisitsTheMenuAndLeavesForTheOtherScreens()
        {
            using var game = Menu();
            Assert.Contains("(tap OwlLogic.CollectOwlReward)", game.Screen());
            game.Run("tap UI_MainMenu.OpenStore", "tap PanelManager.SwitchToScreen Store MainMenu");
            Assert.Contains("(tap OwlLogic.CollectOwlReward)", game.Screen());
            // The owl stays through the trip to the store and back, but leaves when the settings
            // screen opens.
            game.Run("tap PanelManager.SwitchToScreen MainMenu Settings");
            Assert.DoesNotContain("OwlLogic", game.Screen());
        }

        [Fact]
        public void TheUpgradesTutorialShowsWhenSomethingFirstBecomesAffordableAndNeverAgain()
        {
            // Two hours away pays 120 coins, enough for the first upgrade at 50.
            string away = DateTime.Now.AddHours(-2).ToString("yyyyMMddHHmmss");
            using var game = Menu("\"LastPlayedTime\": \"" + away + "\"");
            Assert.DoesNotContain("SPEND COINS", game.Screen());
            game.Run("tap DisplayOfflineCoinsButton.DisplayOfflineCoins", "tap UI_OfflineCoins.CollectCoins 0");
            Assert.Contains("SPEND COINS ON UPGRADES", game.Screen());
            // Closing the tutorial screen saves upgradesFTUEComplete, so a new game from this save
            // skips it.
            game.Run("tap PanelManager.DisableScreen FTUE");
            Assert.Contains("upgradesFTUEComplete = 1", game.Prefs());
            using var again = new Game(game.PrefsFile);
            // A Game built from a prefs file starts on the splash, so this tap comes first.
            again.Run("tap UI_Splash.ProceedToGame");
            Assert.DoesNotContain("SPEND COINS", again.Screen());
        }
    }
}
