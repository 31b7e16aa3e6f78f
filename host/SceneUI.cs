// The UI of the scene: the canvas (with LocManager at its root, so every localised label is
// under it), one panel per PanelID, the popup windows, and the menu's 3D background. Buttons are
// wired to the handlers the game's screens offer; texts the code fills are hooked up by field.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    static partial class Scene
    {
        /// <summary>Rows of Loc_Strings the scene's static labels show.</summary>
        static class Row
        {
            /// <summary>
            /// Values go in as the last numeric argument of the Label and Button calls below. The
            /// numbering has gaps (143 to 146, 151 to 154, 161), so check each constant against its
            /// own Loc_Strings row rather than counting on from its neighbour.
            /// </summary>
            public const int Play = 57, TapToStart = 58, Store = 59, Upgrades = 60, Achievements = 61, Settings = 62, Leaderboard = 63,
                Tournaments = 64, Best = 65, CoinsPerMinute = 66, Paused = 67, Resume = 68, Menu = 69, Restart = 70, Collect = 71,
                WatchAd = 72, Share = 73, Jackpot = 74, Spin = 75, Claim = 76, Characters = 77, Torches = 78, Equip = 79, Equipped = 80,
                Rent = 81, Buy = 82, Max = 83, ReadyToClaim = 84, Completed = 85, InProgress = 86, WelcomeBack = 87, WhileYouWereAway = 88,
                Sound = 89, Haptics = 90, Language = 91, RestorePurchases = 92, ResetData = 93, Yes = 94, No = 95, Ok = 96, Cancel = 97,
                Close = 98, Later = 99, RateUs = 100, EnjoyingTheGame = 101, NotFun = 102, TooManyAds = 103, TooHard = 104,
                DragToTurn = 105, HoldToShine = 106, BurnTheGhosts = 107, BatteryRecharges = 108, SpendCoins = 109, SpecialOffer = 110,
                NewCharacterUnlocked = 111, NewTorchUnlocked = 112, UpdateAvailable = 113, TimeLeft = 114, Prizes = 115, Rank = 116,
                Score = 117, Player = 118, TournamentOver = 119, YourRank = 120, PlayMatch = 121, Featured = 122, Distance = 123,
                Waves = 124, Coins = 125, NewHighscore = 126, Damage = 127, TorchLength = 128, BatteryLife = 129, CriticalHit = 130,
                Level = 131, Cost = 132, Upgrade = 133, Locked = 134, UnlockAt = 135, AdsWatched = 136, Subscribe = 137, NoAds = 138,
                MoreGames = 139, BossBattle = 140, Horde = 141, Events = 142, Next = 147, Back = 148, Quit = 149, Loading = 150,
                Free = 155, Vip = 156, Legendary = 157, Rare = 158, Common = 159, Halloween = 160, DoubleCoins = 162;
        }

        /// <summary>
        /// Builds the background first, then the canvas and its managers, then one builder per
        /// screen, and finally hands the panels, the menu and the popups to UIManager. It returns
        /// the canvas, while the background root stays a separate top-level object.
        /// </summary>
        static GameObject BuildUI()
        {
            // Built first because UIManager below takes its Camera3D child, and its onBGEnabled
            // event is wired to the panel manager at the end.
            var background = Build3DBackground();
            var canvas = Ui("Canvas", null);
            canvas.Add<Canvas>();
            // Canvas layout is scaled against a 1080 by 1920 portrait reference resolution.
            canvas.Add<CanvasScaler>(("m_ReferenceResolution", new Vector2(1080f, 1920f)));
            // languagesToUseDifferentSizes and languageSizePercentages are parallel arrays with
            // one entry each, pairing Russian with 0.8. The six languages in fontChangeLanguages
            // are set beside two fonts, regular and extra support.
            canvas.Add<LocManager>(
                ("fontChangeLanguages", new[] { LocManager.Languages.Chinese_Simplified, LocManager.Languages.Chinese_Traditional, LocManager.Languages.Japanese, LocManager.Languages.Korean, LocManager.Languages.Thai, LocManager.Languages.Arabic }),
                ("regularFont", new Font("Regular")), ("extraSupportFont", new Font("ExtraSupport")),
                ("languagesToUseDifferentSizes", new[] { LocManager.Languages.Russian }), ("languageSizePercentages", new[] { 0.8f }));
            // An EventSystem object is placed under the canvas next to the panels.
            Go("EventSystem", canvas.transform).Add<UnityEngine.EventSystems.EventSystem>();
            var panelManager = canvas.Add<PanelManager>();
            // Makes one UI object per PanelID, ordered by numeric value so that panels[(int)id] is
            // the panel for id. That only holds while the enum runs 0, 1, 2… without gaps, and
            // Panel below depends on it. Splash, Currency and AchievementUnlock are the only ones
            // built with Ui's third argument set to true.
            var panels = Enum.GetValues(typeof(PanelID)).Cast<PanelID>().OrderBy(p => (int)p)
                .Select(p => Ui(p.ToString(), canvas.transform, p == PanelID.Splash || p == PanelID.Currency || p == PanelID.AchievementUnlock)).ToArray();
            // The distance meters are part of the HUD: "disable the HUD distance meters" hides both.
            UnityEngine.Object.DestroyImmediate(panels[(int)PanelID.Distance]);
            // From here Distance and HUD are the same object: Panel(PanelID.Distance) returns the
            // HUD, BuildHud gets it twice, and UIManager's ui_Distance and ui_HUD both point at
            // it.
            panels[(int)PanelID.Distance] = panels[(int)PanelID.HUD];
            GameObject Panel(PanelID id) => panels[(int)id];
            // The panel manager receives this same array, aliased slot included, so the Distance
            // entry it holds is the HUD object.
            panelManager.panels = panels;
            var owlLogic = canvas.Add<OwlLogic>();

            // Splash
            var splash = Panel(PanelID.Splash).Add<UI_Splash>();
            // The title passes 0 instead of a Row constant and gives its text literally.
            Label(splash.transform, "Title", 0, "NIGHT PATH");
            // Button takes the parent, the object name, the target, the handler name, the row and
            // an optional string argument. The target and handler end up in the button's onClick
            // calls, which Session.Tap searches when it presses a button.
            Button(splash.transform, "TapToStart", splash, "ProceedToGame", Row.TapToStart);

            // Main menu, with the upgrades menu that slides up on it and the events section.
            var menuPanel = Panel(PanelID.MainMenu);
            // The offline coins label is created inside a button that gets no target or handler
            // here. Its click is wired two lines down to a component added on the button itself.
            var menu = menuPanel.Add<UI_MainMenu>(("coinText", Label(menuPanel.transform, "Coins")), ("highscoreText", Label(menuPanel.transform, "Best")),
                ("offlineCoinsText", Label(Button(menuPanel.transform, "OfflineCoins", null, null).transform, "CoinsPerMinute")));
            // Found by name, so the button must stay a direct child of the menu panel called
            // OfflineCoins, or Find returns null.
            var offlineButton = menuPanel.transform.Find("OfflineCoins").gameObject;
            offlineButton.GetComponent<Button>().Wire(offlineButton.Add<DisplayOfflineCoinsButton>(), "DisplayOfflineCoins");
            Set(menu, "startButton", Button(menuPanel.transform, "Play", menu, "StartGame", Row.Play));
            Button(menuPanel.transform, "Store", menu, "OpenStore", Row.Store);
            Button(menuPanel.transform, "Achievements", menu, "OpenAchievements", Row.Achievements);
            Set(menu, "achievementAlert", Ui("AchievementAlert", menuPanel.transform));
            // Settings and Tournaments go through the panel manager with a string argument naming
            // the screen. Session.Tap picks the button whose stored argument equals the words
            // given after the handler, e.g. tap PanelManager.SwitchToScreen MainMenu Settings.
            Button(menuPanel.transform, "Settings", panelManager, "SwitchToScreen", Row.Settings, "MainMenu Settings");
            Button(menuPanel.transform, "Leaderboard", menu, "OpenLeaderboards", Row.Leaderboard);
            Set(menu, "noAdsButton", Button(menuPanel.transform, "NoAds", null, null, Row.NoAds).gameObject);
            Set(menu, "rateUsButton", Button(menuPanel.transform, "RateUs", menu, "ShowRateMe", Row.RateUs).gameObject);
            Set(menu, "subscriptionButton", Button(menuPanel.transform, "Subscribe", menu, "BuySubscripton", Row.Subscribe).gameObject);
            // The events object is both the parent of the tournament and minigame buttons and the
            // menu's eventsButton field.
            var events = Ui("Events", menuPanel.transform);
            Set(menu, "eventsButton", events);
            Button(events.transform, "Tournaments", panelManager, "SwitchToScreen", Row.Tournaments, "MainMenu Duels");
            // The boss battle uses difficulty Two, a distance of 2000, damage, length and life
            // overrides of 10, and a critical override of 5. The horde below uses Three, 3000, 15
            // and 5. Both data objects are also handed to BuildDuels, so the menu notifiers and
            // the duels screen share the same instances.
            var bossBattle = Data<MinigameData>(("minigameType", MinigameType.BossBattle), ("minigameDifficulty", ObsKitDifficulty.Two), ("distanceOfDifficulty", 2000),
                ("damageOverride", 10), ("lengthOverride", 10), ("lifeOverride", 10), ("criticalOverride", 5));
            var horde = Data<MinigameData>(("minigameType", MinigameType.Horde), ("minigameDifficulty", ObsKitDifficulty.Three), ("distanceOfDifficulty", 3000),
                ("damageOverride", 15), ("lengthOverride", 15), ("lifeOverride", 15), ("criticalOverride", 5));
            // Each notifier holds its own data, and its child button calls StartMinigame on that
            // notifier, not on the menu.
            var bossNotifier = Ui("BossBattle", events.transform).Add<MinigameNotifier>(("minigameData", bossBattle));
            Button(bossNotifier.transform, "Button", bossNotifier, "StartMinigame", Row.BossBattle);
            var hordeNotifier = Ui("Horde", events.transform).Add<MinigameNotifier>(("minigameData", horde));
            Button(hordeNotifier.transform, "Button", hordeNotifier, "StartMinigame", Row.Horde);
            var owl = Ui("Owl", menuPanel.transform);
            // The owl's collect button targets the OwlLogic on the canvas, which is given the owl
            // object as owlObject on the next line.
            Button(owl.transform, "Collect", owlLogic, "CollectOwlReward", Row.Claim);
            Set(owlLogic, "owlObject", owl);
            BuildUpgrades(Panel(PanelID.Upgrades), menuPanel, panelManager);

            // Both arguments are the HUD object because of the slot reuse above.
            BuildHud(Panel(PanelID.HUD), Panel(PanelID.Distance));
            BuildPause(Panel(PanelID.Pause));
            BuildOfflineCoins(Panel(PanelID.OfflineCoins));
            BuildEor(Panel(PanelID.EOR));
            BuildStore(Panel(PanelID.Store), panelManager);
            BuildAchievements(Panel(PanelID.Achievements), Panel(PanelID.AchievementUnlock));
            BuildSettings(Panel(PanelID.Settings), panelManager);
            BuildDuels(Panel(PanelID.Duels), Panel(PanelID.TournamentDetails), bossBattle, horde);
            BuildFtue(Panel(PanelID.FTUE), panelManager);
            // The object BuildCurrency returns is passed into the popups, and the resulting
            // controller becomes the panel manager's popupController.
            var package = BuildCurrency(Panel(PanelID.Currency));
            Label(Panel(PanelID.Loading).transform, "Loading", Row.Loading);
            var popups = BuildPopups(Panel(PanelID.Popups), package);
            panelManager.popupController = popups;

            // UIManager gets the background camera by child name, the popups' GameObject, the menu
            // component and the panel objects; ui_Distance here is the HUD.
            canvas.Add<UIManager>(("camera3D", background.transform.Find("Camera3D").gameObject), ("popupsUI", popups.gameObject),
                ("ui_MainMenu", menu), ("ui_EOR", Panel(PanelID.EOR)), ("ui_HUD", Panel(PanelID.HUD)), ("ui_Currency", Panel(PanelID.Currency)),
                ("ui_Pause", Panel(PanelID.Pause)), ("ui_Store", Panel(PanelID.Store)), ("ui_Achievements", Panel(PanelID.Achievements)),
                ("ui_AchievementUnlock", Panel(PanelID.AchievementUnlock)), ("ui_FTUE", Panel(PanelID.FTUE)), ("ui_Distance", Panel(PanelID.Distance)),
                ("ui_Upgrades", Panel(PanelID.Upgrades)), ("ui_OfflineCoins", Panel(PanelID.OfflineCoins)));
            // The next line reads the background's onBGEnabled through Get, casts it to UnityEvent
            // and adds a persistent EnableScreen call with the argument "Upgrades" on the panel
            // manager.
            Deserialize(background);
            ((UnityEngine.Events.UnityEvent)Get(background.GetComponent<UI3DBackground>(), "onBGEnabled")).AddPersistentListener(panelManager, "EnableScreen", "Upgrades");
            // Only the canvas is returned; the background root built at the start is not parented
            // under it.
            return canvas;
        }

        // The menu's 3D background with the menu character; showing it brings back the upgrades menu.
        static GameObject Build3DBackground()
        {
            var root = Go("UI3DBackground");
            var container = Go("BackgroundContainer", root.transform);
            // Named Camera3D because BuildUI looks it up under that name with transform.Find for
            // UIManager, so a rename breaks that lookup.
            var camera = Go("Camera3D", root.transform);
            camera.Add<Camera>();
            // The character parent sits inside the background container, and UICharacterSpawner
            // gets its transform.
            var characterParent = Go("CharacterParent", container.transform);
            root.Add<UICharacterSpawner>(("characterParent", characterParent.transform));
            // The Animator is added to the camera object itself, and the same camera's Camera
            // component is handed over.
            root.Add<UI3DBackground>(("camera3D", camera.GetComponent<Camera>()), ("cameraAnimator", camera.Add<Animator>()), ("backgroundContainer", container));
            var share = Go("ShareScreenSet", root.transform);
            // The share set has its own camera, a canvas with a Score label and its own
            // CharacterParent. That name repeats the one above, but under a different parent, so a
            // Find from either parent reaches only its own.
            share.Add<ShareScreenSet>(("cam", Go("ShareCamera", share.transform).Add<Camera>()), ("scoreText", Label(Ui("ShareCanvas", share.transform).transform, "Score")),
                ("characterParent", Go("CharacterParent", share.transform).transform));
            return root;
        }
    }
}
