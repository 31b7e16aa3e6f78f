// Cross-promotion: the promo bundle that ships with the game, its panel, banners and the
// end-of-round icon.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
    public class CrossPromoTests
    {
        [Fact]
        public void WithTheCloudUnreachableTheDefaultBundleBuildsThePromoPopup()
        {
            using var game = Game.Returning("\"CrossPromoVersion\": 3");
            // The cloud request fails in real time (at worst two requests' timeouts); then the popup is free.
            string screen = "";
            // Up to 120 tries 100 ms apart allow about 12 seconds for the failed requests before
            // the popup is shown.
            for (int i = 0; i < 120 && !screen.Contains("[CrossPromo]"); i++)
            {
                Thread.Sleep(100);
                game.Run("tap CrossPromoPopUp.ShowMultiPromoBanners");
                screen = game.Screen();
            }
            Assert.Contains("Banner1: ", screen);
            // The loaded bundle's name contains StreamingAssets, so the default bundle shipped
            // with the game is in use.
            Assert.Contains("StreamingAssets", (string)game.Value("CrossPromoBundleLoader.inst.currentBundle.name"));
            string prefs = game.Prefs();
            // The plugin version and the saved promo version 3 are both kept.
            Assert.Contains("CrossPromoPluginVersion = 2017.4b", prefs);
            Assert.Contains("CrossPromoVersion = 3", prefs);
        }

        [Fact]
        public void TheStartAfterTheFirstOpensThePromoPanelWhoseTapOpensItsTenjinLink()
        {
            string save;
            // The first start of a save shows no promo panel; the second start, from the same
            // prefs file, does.
            using (var first = Game.Returning())
            {
                save = first.PrefsFile;
                Assert.DoesNotContain("[CrossPromo]", first.Screen());
            }
            using var game = new Game(save);
            string promo = Regex.Match(game.Screen(), @"Promo: (\w+)_Panel").Groups[1].Value;
            Assert.NotEqual("", promo);
            game.Run("tap Promo/Button.Press", "wait 0.1");
            // The link code is "np2" plus the promo name's capitals in lower case: a promo named
            // StarSmash gives "np2ss".
            string code = "np2" + string.Concat(promo.Where(char.IsUpper)).ToLowerInvariant();
            // The advertising id comes back after the tap; the link carries it.
            Assert.Contains("[Opened] https://track.tenjin.io/v0/click/" + code + "?advertisting_id=00000000-0000-0000-0000-000000000000\n", game.Screen());
            // Closing the popup removes the panel within the two-second wait.
            game.Run("tap CrossPromoPopUp.ClosePopup", "wait 2");
            Assert.DoesNotContain("[CrossPromo]", game.Screen());
        }

        [Fact]
        public void TheEndOfRoundIconIsRemovedBeforeCoinsAreCollectedOrTheJackpotOpens()
        {
            using var game = Game.Returning("\"CurrentJackpot\": 3.0");
            // Forty seconds let the run end and the end-of-round screen show the icon.
            game.Run("tap UI_Splash.ProceedToGame", "tap UI_MainMenu.StartGame", "wait 40");
            // The icon is either a still image or an animated sheet, and both match.
            Assert.Matches(@"\[CrossPromo\]\n  (iconImage: \w+_Icon|animatedImage: \w+_IconSheet \(animated\))\n  button Icon ""[A-Z]", game.Screen());
            game.Run("tap UI_EOR.CollectCoins 0");
            Assert.Contains("Coins: 0", game.Screen());
            game.Run("wait 3");
            string screen = game.Screen();
            // Three seconds after collecting, the icon is gone and the menu shows the collected
            // coins instead of 0.
            Assert.DoesNotContain("[CrossPromo]", screen);
            Assert.DoesNotContain("Coins: 0", screen);

            game.Run("tap UI_MainMenu.StartGame", "wait 40");
            Assert.Contains("button Icon", game.Screen());
            // In a second round, opening the jackpot also removes the icon.
            game.Run("tap UI_EOR.OpenJackpot", "wait 1");
            screen = game.Screen();
            Assert.DoesNotContain("[CrossPromo]", screen);
            Assert.Contains("(tap UI_Jackpot.WatchAd)", screen);
        }

        [Fact]
        public void TheTripleBannersShowThreeOtherGamesPickedByTheirWeights()
        {
            using var game = Game.Returning();
            var shown = new List<string>();
            for (int i = 0; i < 40; i++)
            {
                game.Run("tap CrossPromoPopUp.ShowMultiPromoBanners");
                var banners = Regex.Matches(game.Screen(), @"Banner\d: (\w+)_Banner").Select(m => m.Groups[1].Value).ToList();
                // Each showing has three banners, all different.
                Assert.Equal(3, banners.Distinct().Count());
                shown.AddRange(banners);
            }
            // NightPath never appears among the 120 banners.
            Assert.DoesNotContain("NightPath", shown);
            // Star Smash weighs 5 against 35, 25 and 15: it is the one most often left out.
            int starSmash = shown.Count(s => s == "StarSmash");
            // 24 is a fifth of the 120 banners; Star Smash must stay below it and below Pixel
            // Pets.
            Assert.True(starSmash < 24 && starSmash < shown.Count(s => s == "PixelPets"), "Star Smash shown " + starSmash + " times of 40");
        }
    }
}
