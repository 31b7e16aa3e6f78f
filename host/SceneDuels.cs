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
            var listItem = Prefab("TournamentListItem", true);
            var row = listItem.Add<TournamentListItem>();
            Button(listItem.transform, "Select", row, "TournamentSelected", Row.PlayMatch);
            var leaderboardItem = Prefab("LeaderboardListItem", true);
            leaderboardItem.Add<LeaderboardListItem>();
            var prize = Prefab("TournamentPrizeItem", true);
            prize.Add<TournamentPrizeItem>();
            var featuredPrize = Prefab("TournamentPrizeItemFeatured", true);
            featuredPrize.Add<TournamentPrizeItemFeatured>();

            var details = detailsPanel.Add<TournamentDetails>(("prizeItemPrefab", prize));
            Set(details, "leaderboardButton", Button(detailsPanel.transform, "Leaderboard", details, "ViewLeaderboard", Row.Leaderboard));
            Button(detailsPanel.transform, "Play", details, "TournamentSelected", Row.PlayMatch);
            var leaderboard = Ui("Leaderboard", panel.transform, false);
            var recent = Ui("RecentTournament", panel.transform, false);
            var recentPopup = recent.Add<RecentTournamentPopup>(
                ("prizeItem", Ui("Prize", recent.transform).Add<TournamentPrizeItem>()), ("featuredPrizeItem", Ui("FeaturedPrize", recent.transform).Add<TournamentPrizeItemFeatured>()));
            Set(recentPopup, "closeButtonText", Label(Button(recent.transform, "Close", recentPopup, "DismissAndClaimPrizeIfAny").transform, "Label"));
            var duels = panel.Add<DuelsManager>(("tournamentListParent", Ui("Tournaments", panel.transform).transform), ("tournamentListItemPrefab", listItem),
                ("tournamentDetails", details), ("leaderboardPanel", leaderboard), ("leaderboardListParent", Ui("Rows", leaderboard.transform).transform),
                ("leaderboardItemPrefab", leaderboardItem), ("recentTournamentPopup", recentPopup), ("featuredTournamentImageName", "DuelsFeatured"),
                ("featuredPrizePrefab", featuredPrize), ("bossBattleGame", bossBattle), ("hordeGame", horde),
                ("images", new[] { "DuelsFeatured", "DuelsPrize_CoinsSmall", "DuelsPrize_CoinsMedium", "DuelsPrize_CoinsLarge", "DuelsPrize_Headlamp",
                    "DuelsTournament_BossRush", "DuelsTournament_HordeDash", "DuelsTournament_BossBlitz" }.Select(n => (Texture)new Texture2D(4, 4) { name = n }).ToArray()));
            Label(panel.transform, "Title", Row.Tournaments);
            Button(leaderboard.transform, "Close", duels, "CloseLeaderboard", Row.Close);
            Button(detailsPanel.transform, "Close", duels, "CloseTournamentDetails", Row.Close);
            Button(panel.transform, "Back", duels, "ReturnToMenu", Row.Back);
        }
    }
}
