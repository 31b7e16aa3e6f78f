// The Duels panel of the scene: the tournament list, details, leaderboard and recent
// tournament popup that DuelsManager fills from the tournament server.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    static partial class Scene
    {
        static void BuildDuels(GameObject panel, GameObject detailsPanel, MinigameData bossBattle, MinigameData horde)
        {
            // A list row is one button (named after its tournament by DuelsManager): tapping it shows the details.
            var listItem = Prefab("TournamentListItem", true);
            // A list row's title and time-left labels are children with no localization row, so
            // their text comes from code.
            var row = listItem.Add<TournamentListItem>(("titleLabel", Label(listItem.transform, "Title")), ("timeLeftLabel", Label(listItem.transform, "TimeLeft")));
            listItem.Add<Image>();
            // Tapping a row calls TournamentSelected on that row's own TournamentListItem.
            listItem.Add<Button>().Wire(row, "TournamentSelected");
            var leaderboardItem = Prefab("LeaderboardListItem", true);
            var l = leaderboardItem.transform;
            // The Own label carries the YourRank localization row and is stored as the item's
            // ownHierarchy.
            leaderboardItem.Add<LeaderboardListItem>(("rankLabel", Label(l, "Rank")), ("titleLabel", Label(l, "Player")), ("scoreLabel", Label(l, "Score")),
                ("ownHierarchy", Label(l, "Own", Row.YourRank)));
            var prize = Prefab("TournamentPrizeItem", true);
            prize.Add<TournamentPrizeItem>(("rankLabel", Label(prize.transform, "Rank")));
            // The featured-prize prefab gets its own rank label and store button through
            // FeaturedPrize.
            var featuredPrize = FeaturedPrize(Prefab("TournamentPrizeItemFeatured", true));

            Label(panel.transform, "Title", Row.Tournaments);
            var list = Ui("Tournaments", panel.transform).transform;
            var d = detailsPanel.transform;
            // The details component sits on the details panel that was passed in, with the plain
            // prize prefab for its prize list.
            var details = detailsPanel.Add<TournamentDetails>(("titleLabel", Label(d, "Title")), ("prizeItemPrefab", prize));
            // The Featured label's object is handed to DuelsManager as the only entry of
            // enableWhenFeaturedEvent.
            var featured = Label(d, "Featured", Row.Featured).gameObject;
            Set(details, "timeLeftLabel", Label(d, "TimeLeft"));
            Label(d, "Prizes", Row.Prizes);
            Set(details, "prizesParent", Ui("PrizeList", d).transform);
            // The leaderboard button is stored in the details component and wired to its
            // ViewLeaderboard method.
            Set(details, "leaderboardButton", Button(d, "Leaderboard", details, "ViewLeaderboard", Row.Leaderboard));
            // Play calls TournamentSelected on the details component, not on a list row.
            Button(d, "Play", details, "TournamentSelected", Row.PlayMatch);
            // The leaderboard and the recent-tournament popup start inactive.
            var leaderboard = Ui("Leaderboard", panel.transform, false);
            Label(leaderboard.transform, "Title", Row.Leaderboard);
            var recent = Ui("RecentTournament", panel.transform, false);
            var r = recent.transform;
            Label(r, "Header", Row.TournamentOver);
            var recentPopup = recent.Add<RecentTournamentPopup>(("titleLabel", Label(r, "Title")), ("rankingValueLabel", Label(r, "YourRank")),
                ("prizeItem", Ui("Prize", r).Add<TournamentPrizeItem>()), ("featuredPrizeItem", FeaturedPrize(Ui("FeaturedPrize", r))));
            // The Close button has no localization row; its child Label is stored as
            // closeButtonText, so its text comes from code.
            Set(recentPopup, "closeButtonText", Label(Button(r, "Close", recentPopup, "DismissAndClaimPrizeIfAny").transform, "Label"));
            // featuredTournamentImageName matches the first name in the images array. Every image
            // is a blank 4×4 texture told apart only by its name.
            var duels = panel.Add<DuelsManager>(("tournamentListParent", list), ("tournamentListItemPrefab", listItem),
                ("tournamentDetails", details), ("leaderboardPanel", leaderboard), ("leaderboardListParent", Ui("Rows", leaderboard.transform).transform),
                ("leaderboardItemPrefab", leaderboardItem), ("recentTournamentPopup", recentPopup), ("featuredTournamentImageName", "DuelsFeatured"),
                ("featuredPrizePrefab", featuredPrize), ("enableWhenFeaturedEvent", new[] { featured }), ("bossBattleGame", bossBattle), ("hordeGame", horde),
                ("images", new[] { "DuelsFeatured", "DuelsPrize_CoinsSmall", "DuelsPrize_CoinsMedium", "DuelsPrize_CoinsLarge", "DuelsPrize_Headlamp",
                    "DuelsTournament_BossRush", "DuelsTournament_HordeDash", "DuelsTournament_BossBlitz" }.Select(n => (Texture)new Texture2D(4, 4) { name = n }).ToArray()));
            // These close and back buttons are wired only after DuelsManager exists, since they
            // target its methods.
            Button(leaderboard.transform, "Close", duels, "CloseLeaderboard", Row.Close);
            Button(d, "Close", duels, "CloseTournamentDetails", Row.Close);
            // The back button also carries AndroidBack.
            Button(panel.transform, "Back", duels, "ReturnToMenu", Row.Back).gameObject.Add<AndroidBack>();
        }

        // A real-world prize, with a link to its store page.
        static TournamentPrizeItemFeatured FeaturedPrize(GameObject go)
        {
            var item = go.Add<TournamentPrizeItemFeatured>(("rankLabel", Label(go.transform, "Rank")));
            // The Store button's object is the only entry in enableIfStoreUrlIsValid, and tapping
            // it calls OpenStoreURL on the item.
            Set(item, "enableIfStoreUrlIsValid", new[] { Button(go.transform, "Store", item, "OpenStoreURL", Row.Store).gameObject });
            return item;
        }
    }
}
