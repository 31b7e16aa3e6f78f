// The panels of the scene, one builder a screen: their components, the buttons wired to their
// handlers, the labels, and the prefabs the screens instantiate.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    static partial class Scene
    {
        /// <summary>
        /// Builds a controller for a single state. The state name fills both name arguments of On,
        /// and one event, named by message, is placed at the given time in seconds. For example,
        /// Clip("Pop", 1f, "X") yields a controller that defaults to "Pop" and raises "X" at 1
        /// second.
        /// </summary>
        static RuntimeAnimatorController Clip(string state, float seconds, string message)
        {
            return new RuntimeAnimatorController { defaultState = state }.On(state, state, (seconds, message));
        }

        static void BuildUpgrades(GameObject panel, GameObject menu, PanelManager panelManager)
        {
            // The upgrades menu slides up on the main menu; showing the menu background brings it back after a minigame hid it.
            panel.transform.SetParent(menu.transform, false);
            panel.SetActive(true);
            // The four colours are named fields on UI_Upgrades, one for each upgrade row, set when
            // the component is added.
            var upgrades = panel.Add<UI_Upgrades>(("upgStrengthColor", new Color(1f, 0.4f, 0.3f)), ("upgLengthColor", new Color(0.4f, 0.8f, 1f)),
                ("upgLifeolor", new Color(0.5f, 1f, 0.4f)), ("upgCriticalColor", new Color(1f, 0.85f, 0.2f)));
            // These three arrays run in parallel and are read by the same index, so their orders
            // must match. The loop bound of 4 must equal their length.
            var names = new[] { "Damage", "TorchLength", "BatteryLife", "CriticalHit" };
            var rows = new[] { Row.Damage, Row.TorchLength, Row.BatteryLife, Row.CriticalHit };
            var fields = new[] { "strength", "length", "life", "critical" };
            for (int i = 0; i < 4; i++)
            {
                // The tab index is passed as the argument string to SetTabActive. For i = 1, this
                // builds "TorchLengthTab", calls SetTabActive with "1", and fills
                // lengthButtonAnimator, lengthCounterIcon and lengthCounterText.
                var tab = Button(panel.transform, names[i] + "Tab", upgrades, "SetTabActive", rows[i], i.ToString());
                Set(upgrades, fields[i] + "ButtonAnimator", tab.GetComponent<Animator>());
                // The affordability icon is parented under its own tab, and the count label is
                // parented under the icon. Moving or hiding a tab therefore carries its counter
                // with it.
                var icon = Ui(names[i] + "Affordable", tab.transform);
                Set(upgrades, fields[i] + "CounterIcon", icon);
                Set(upgrades, fields[i] + "CounterText", Label(icon.transform, "Count"));
            }
            Set(upgrades, "upgradeButton", Button(panel.transform, "Upgrade", upgrades, "PurchaseUpgrade", Row.Upgrade));
            // Get reads back the button stored on the previous line. If the two lines were
            // swapped, the cast would run on a field not yet set.
            Set(upgrades, "upgradeButtonAnim", ((Button)Get(upgrades, "upgradeButton")).GetComponent<Animator>());
        }

        static void BuildHud(GameObject panel, GameObject distancePanel)
        {
            // The indicator prefab gets its EnemyIndicator component before it is handed to
            // UI_HUD, so every copy the HUD makes already carries it.
            var indicator = Prefab("EnemyIndicator", true);
            indicator.Add<EnemyIndicator>();
            // The three popups are separate prefabs built by Popup. Each has its own clip set, and
            // each clip recycles the popup when it finishes.
            var hud = panel.Add<UI_HUD>(("enemyIndicatorPrefab", indicator), ("scorePopup", Popup("ScorePopup")), ("criticalPopup", Popup("CriticalPopup")), ("tickerPopup", Popup("TickerPopup")),
                ("batteryFullColour", new Color(0.4f, 1f, 0.4f)), ("batteryMidColour", new Color(1f, 0.85f, 0.2f)), ("batteryEmptyColour", new Color(1f, 0.3f, 0.2f)));
            // A Filled image is what lets a fill amount draw a partial bar. With raycastTarget
            // off, the bar does not catch taps meant for the slider and joystick on the same
            // panel.
            Set(hud, "fillAmount", Ui("Battery", panel.transform).Add<Image>(("m_Type", Image.Type.Filled), ("m_RaycastTarget", false)));
            Set(hud, "powerupFill", Ui("PowerupTime", panel.transform).Add<Image>(("m_Type", Image.Type.Filled), ("m_RaycastTarget", false)));
            Set(hud, "powerupPFX", Ui("PowerupPFX", panel.transform));
            // The finger: the slider turns the torch on and steers; the joystick follows the finger.
            panel.Add<CustomSlider>();
            var stickArea = Ui("JoystickArea", panel.transform);
            ((RectTransform)stickArea.transform).sizeDelta = new Vector2(1080f, 1920f);
            var stick = Ui("Joystick", stickArea.transform);
            // The knob is a child of the stick, and its transform is the one passed as the moving
            // foreground.
            stick.Add<JoyStick>(("foregroundJoystick", Ui("Knob", stick.transform).transform), ("maxScreenPos", 0.15f), ("maxRangeFromCentre", 1f));

            // Each kind of run shows its own progress: the checkpoints, the boss battle's waves, the horde's metres.
            var shown = Enum.GetValues(typeof(MinigameType)).Cast<MinigameType>().ToDictionary(t => t, t => Ui(t + "Progress", distancePanel.transform).transform);
            // Each DistanceHieracy pairs a run type with its progress object, so UI_Distance can
            // tell which hierarchy belongs to the current type. The labels are placed under the
            // progress object of the run type they report.
            var distance = distancePanel.Add<UI_Distance>(("distanceHierachies", shown.Select(h => Data<DistanceHieracy>(("currentType", h.Key), ("hierachy", h.Value.gameObject))).ToArray()),
                ("bossMarkers", new[] { Ui("BossMarker", distancePanel.transform), Ui("BossMarkerNext", distancePanel.transform) }),
                ("currentScoreText", Label(shown[MinigameType.Normal], "currentScoreText")), ("previousCheckpointText", Label(shown[MinigameType.Normal], "previousCheckpointText")),
                ("nextCheckpointText", Label(shown[MinigameType.Normal], "nextCheckpointText")), ("wavesClearedText", Label(shown[MinigameType.BossBattle], "wavesClearedText")),
                ("distanceTravelledText", Label(shown[MinigameType.Horde], "distanceTravelledText")));
            // The pause button is anchored to a single point, because anchorMin equals anchorMax.
            // On a 1080 by 1920 parent, that point lies at 972, 1824 from the bottom-left.
            var pause = Button(distancePanel.transform, "Pause", distance, "PauseGame", Row.Paused);
            ((RectTransform)pause.transform).anchorMin = ((RectTransform)pause.transform).anchorMax = new Vector2(0.9f, 0.95f);
            Set(distance, "pauseButton", pause.gameObject);
            // The score slider sits inside the Normal progress object, so it shows and hides with
            // that run type.
            Set(distance, "currentScoreSlider", Ui("Progress", shown[MinigameType.Normal]).Add<Slider>());
        }

        // A score popup: its clip ends with the event that gives it back to the HUD's pool.
        static GameObject Popup(string name)
        {
            var go = Prefab(name, true);
            var animator = go.Add<Animator>();
            // There are three states, each ending in RecycleScorePopup: Pop at 1 second, and
            // Powerup and Coins at 1.5 seconds. A state with no such event would leave its popup
            // out of the pool.
            animator.runtimeAnimatorController = new RuntimeAnimatorController { defaultState = "Pop" }
                .On("Pop", "Pop", (1f, "RecycleScorePopup")).On("Powerup", "Powerup", (1.5f, "RecycleScorePopup")).On("Coins", "Coins", (1.5f, "RecycleScorePopup"));
            // The ScorePopup fields point at objects on this same prefab: its own transform, its
            // text label and the animator added above.
            go.Add<ScorePopup>(("rect", go.transform), ("scoreText", Label(go.transform, "Text")), ("animator", animator));
            return go;
        }

        static void BuildPause(GameObject panel)
        {
            var pause = panel.Add<UI_Pause>();
            Label(panel.transform, "Title", Row.Paused);
            Button(panel.transform, "Resume", pause, "ResumeGame", Row.Resume);
            Button(panel.transform, "Menu", pause, "ReturnToMenu", Row.Menu);
        }

        static void BuildOfflineCoins(GameObject panel)
        {
            // The particle system sits on its own child, CollectPFX, and is passed in as the
            // coin-collect effect.
            var offline = panel.Add<UI_OfflineCoins>(("collectCoinPFX", Go("CollectPFX", panel.transform).Add<ParticleSystem>()));
            Label(panel.transform, "Title", Row.WelcomeBack);
            Label(panel.transform, "Subtitle", Row.WhileYouWereAway);
            // Collect is wired with the argument "0", the same value the end-of-run screen's
            // Collect button uses.
            Button(panel.transform, "Collect", offline, "CollectCoins", Row.Collect, "0");
            Set(offline, "doubleCoinsButton", Button(panel.transform, "WatchAd", offline, "PlayAdForDouble", Row.WatchAd));
        }

        static void BuildEor(GameObject panel)
        {
            // This mirrors BuildOfflineCoins: a CollectPFX child, a Collect button with "0", and
            // an ad button stored as doubleCoinsButton.
            var eor = panel.Add<UI_EOR>(("collectCoinPFX", Go("CollectPFX", panel.transform).Add<ParticleSystem>()));
            Set(eor, "titleText", Label(panel.transform, "Title"));
            Set(eor, "jackpotFill", Ui("JackpotProgress", panel.transform).Add<Slider>());
            // The double-coins buttons and the jackpot button each sit in their own container, and
            // UI_EOR is given both containers. This lets the screen show one group in place of the
            // other.
            var doubleButtons = Ui("CollectButtons", panel.transform);
            Set(eor, "doubleBtnContainer", doubleButtons);
            Button(doubleButtons.transform, "Collect", eor, "CollectCoins", Row.Collect, "0");
            Set(eor, "doubleCoinsButton", Button(doubleButtons.transform, "WatchAd", eor, "PlayAdForDouble", Row.WatchAd));
            var jackpotButtons = Ui("JackpotButtons", panel.transform);
            Set(eor, "jackpotBtnContainer", jackpotButtons);
            Set(eor, "jackpotButton", Button(jackpotButtons.transform, "Jackpot", eor, "OpenJackpot", Row.Jackpot));
            Button(panel.transform, "Restart", eor, "RestartGame", Row.Restart);
            Button(panel.transform, "Menu", eor, "ReturnToMenu", Row.Menu);
            // The share button is created with no target. It is wired only after ShareScreenButton
            // exists, because Wire needs that component as its target.
            var share = Button(panel.transform, "Share", null, null, Row.Share);
            // {0} is a composite-format placeholder inside the share text.
            var shareButton = share.gameObject.Add<ShareScreenButton>(("screenshotText", "I walked {0}m through the night!"));
            share.Wire(shareButton, "ShareScreenshot");
            Set(eor, "shareButton", share.gameObject);
            Set(eor, "incentivizedShareContent", new[] { Ui("ShareReward", share.transform) });
            Set(eor, "wavesContainer", Ui("Waves", panel.transform));
            Set(eor, "wavesClearedText", Label(((GameObject)Get(eor, "wavesContainer")).transform, "Count"));
            Set(eor, "distanceContainer", Ui("Distance", panel.transform));
            Set(eor, "distanceTravelledText", Label(((GameObject)Get(eor, "distanceContainer")).transform, "Metres"));
        }

        static void BuildStore(GameObject panel, PanelManager panelManager)
        {
            var scroll = Ui("Scroll", panel.transform);
            ((RectTransform)scroll.transform).sizeDelta = new Vector2(1080f, 600f); // the screen's width: a swipe across it scrolls
            var viewport = Ui("Viewport", scroll.transform);
            var content = Ui("Content", viewport.transform);
            // ScrollRect gets its content and viewport as fields. HorizontalScrollSnap and
            // ScrollShrink are then added to the same object.
            scroll.Add<ScrollRect>(("m_Content", content.transform), ("m_Viewport", viewport.transform));
            var snap = scroll.Add<HorizontalScrollSnap>(("itemSpacing", 540f)); // an item to half the screen: a half-screen swipe moves one
            scroll.Add<ScrollShrink>();
            // The character tiles are parented under the scroll content, so they move with the
            // scroll and the snap.
            var store = panel.Add<UI_Store>(("charactersParent", content.transform), ("scrollSnap", snap));
            // Characters and Torches call the same SwitchStoreState handler, told apart by the
            // arguments "0" and "1".
            Set(store, "charactersButton", Button(panel.transform, "Characters", store, "SwitchStoreState", Row.Characters, "0"));
            Set(store, "torchesButton", Button(panel.transform, "Torches", store, "SwitchStoreState", Row.Torches, "1"));
            Set(store, "equipButton", Button(panel.transform, "Equip", store, "SelectCharacter", Row.Equip));
            // Equipped and UnlockAt are given no handler. They are only stored so UI_Store can
            // show them or change their text.
            Set(store, "equipedButton", Button(panel.transform, "Equipped", null, null, Row.Equipped));
            Set(store, "buyButtonIAP", Button(panel.transform, "BuyIAP", store, "PurchaseIAP", Row.Buy));
            Set(store, "buyButtonAds", Button(panel.transform, "WatchAds", store, "ShowWatchAd", Row.WatchAd));
            Set(store, "buyButtonCoins", Button(panel.transform, "BuyCoins", store, "PurchaseCharacter", Row.Buy));
            Set(store, "rentButton", Button(panel.transform, "Rent", store, "ShowRentAd", Row.Rent));
            Set(store, "vipButton", Button(panel.transform, "Vip", store, "BuySubscripton", Row.Vip));
            Set(store, "unlockAtButton", Button(panel.transform, "UnlockAt", null, null));
            // Get reads back the UnlockAt button set on the line above. Its text label is parented
            // under that button.
            Set(store, "unlockAtText", Label(((Button)Get(store, "unlockAtButton")).transform, "Text"));
            // The argument "Store MainMenu" names two screens separated by a space, the same
            // pattern as the Back buttons for Achievements and Settings. Every Back button also
            // gets AndroidBack.
            Button(panel.transform, "Back", panelManager, "SwitchToScreen", Row.Back, "Store MainMenu").gameObject.Add<AndroidBack>();
        }

        // A store tile: the item's art under its art parent; each tile shrinks with its distance from the centre.
        static GameObject StoreItemPrefab<T>(string name) where T : MonoBehaviour
        {
            // The ScrollShrinkItem goes on the tile root, beside the store item component.
            var go = Prefab(name, true);
            go.Add<ScrollShrinkItem>();
            var art = Go("Art", go.transform);
            // Only T == TorchStoreItem takes the torch branch. Any other T gets a
            // CharacterStoreItem, with a Beam mesh and a Glow sprite under Art. The torch branch
            // is given the torchArt value in place of building its own art.
            if (typeof(T) == typeof(TorchStoreItem)) go.Add<TorchStoreItem>(("artParent", art.transform), ("torchObject", torchArt));
            else go.Add<CharacterStoreItem>(("artParent", art.transform), ("torchBeam", Go("Beam", art.transform).Add<MeshRenderer>()), ("torchGlow", Go("Glow", art.transform).Add<SpriteRenderer>()));
            return go;
        }

        static void BuildAchievements(GameObject panel, GameObject unlockPanel)
        {
            var item = Prefab("AchievementItem", true);
            var itemAnimator = item.Add<Animator>();
            // The claim state raises MoveAchievementToComplete at 0.5 seconds. The controller
            // starts in Idle.
            itemAnimator.runtimeAnimatorController = new RuntimeAnimatorController { defaultState = "Idle" }.On("ClaimReward", "Claim", (0.5f, "MoveAchievementToComplete"));
            var progress = Ui("InProgress", item.transform);
            // The progress bar is a Filled image, so it can show part of the bar. It lives inside
            // the InProgress object that is also stored as progress, so hiding that object hides
            // the bar.
            var achievementItem = item.Add<AchievementItem>(("animator", itemAnimator), ("descriptionText", Label(item.transform, "Description")), ("rewardText", Label(item.transform, "Reward")),
                ("progressBar", Ui("Progress", progress.transform).Add<Image>(("m_Type", Image.Type.Filled), ("m_RaycastTarget", false))), ("progress", progress));
            // Each item has three mutually placed groups: InProgress, ReadyToClaim (with its Claim
            // button) and Completed. The item component is given all three.
            var ready = Ui("ReadyToClaim", item.transform);
            Set(achievementItem, "readyToClaim", ready);
            Button(ready.transform, "Claim", achievementItem, "ClaimReward", Row.Claim);
            var completed = Ui("Completed", item.transform);
            Label(completed.transform, "Label", Row.Completed);
            Set(achievementItem, "completeContainer", completed);
            // The panel has three parent transforms: ready, completed and in progress. Each is its
            // own child of the panel.
            panel.Add<UI_Achievements>(("achievementPrefab", item), ("claimPFX", Pfx("ClaimPFX")),
                ("readyToClaimParent", Ui("Ready", panel.transform).transform), ("completedParent", Ui("Completed", panel.transform).transform), ("progressParent", Ui("InProgress", panel.transform).transform));
            Label(panel.transform, "Title", Row.Achievements);
            // The Back button's target comes from the panel's parent, because BuildAchievements
            // takes no PanelManager argument.
            Button(panel.transform, "Back", PanelManagerOf(panel), "SwitchToScreen", Row.Back, "Achievements MainMenu").gameObject.Add<AndroidBack>();

            var unlock = unlockPanel.Add<AchievementUnlock>(("achievementNameText", Label(unlockPanel.transform, "Achievement")), ("rewardText", Label(unlockPanel.transform, "Reward")));
            // The animator is put in the public controller field directly, not through Set.
            unlock.controller = unlockPanel.Add<Animator>();
        }

        /// <summary>
        /// This reads PanelManager from the panel's direct parent. A panel with no parent throws
        /// here.
        /// </summary>
        static PanelManager PanelManagerOf(GameObject panel) { return panel.transform.parent.GetComponent<PanelManager>(); }

        static void BuildSettings(GameObject panel, PanelManager panelManager)
        {
            // The settings controller stays active: its reset coroutine goes on after it turns every screen off.
            var settings = Ui("SettingsController", panel.transform.parent).Add<UI_Settings>();
            Label(panel.transform, "Title", Row.Settings);
            // The button labels for Sound and Haptics are stored, so the settings code can rewrite
            // their text.
            Set(settings, "muteButtonText", Label(Button(panel.transform, "Sound", settings, "ToggleMute").transform, "Label"));
            Set(settings, "hapticButtonText", Label(Button(panel.transform, "Haptics", settings, "ToggleHaptics").transform, "Label"));
            var language = Ui("Language", panel.transform);
            // The language buttons target LocNotifier on the Language object, not UI_Settings.
            var loc = language.Add<LocNotifier>();
            Label(language.transform, "Title", Row.Language);
            Button(language.transform, "Previous", loc, "ChangeToPreviousLanguage", Row.Back);
            Button(language.transform, "Next", loc, "ChangeToNextLanguage", Row.Next);
            Button(panel.transform, "RestorePurchases", settings, "RestorePurchases", Row.RestorePurchases);
            Button(panel.transform, "ResetData", settings, "ResetDataPopup", Row.ResetData);
            Button(panel.transform, "Back", panelManager, "SwitchToScreen", Row.Back, "Settings MainMenu").gameObject.Add<AndroidBack>();
        }

        static void BuildFtue(GameObject panel, PanelManager panelManager)
        {
            var ftue = panel.Add<UI_FTUE>();
            // Select passes the index along with each row, so the steps are named Step1 to Step4
            // in the order of the rows in this array.
            var steps = new[] { Row.DragToTurn, Row.HoldToShine, Row.BurnTheGhosts, Row.BatteryRecharges }.Select((row, i) =>
            {
                var step = Ui("Step" + (i + 1), panel.transform, false);
                Label(step.transform, "Text", row);
                // Each FTUEPanelData ties a step object to its own animator and to the state name
                // "Show".
                return Data<FTUEPanelData>(("panel", step), ("animator", step.Add<Animator>()), ("animToPlay", "Show"));
            }).ToArray();
            var upgradesStep = Ui("UpgradesTutorial", panel.transform, false);
            Label(upgradesStep.transform, "Text", Row.SpendCoins);
            // The upgrades step closes itself by asking the PanelManager to disable the "FTUE"
            // screen.
            Button(upgradesStep.transform, "Ok", panelManager, "DisableScreen", Row.Ok, "FTUE");
            var next = Button(panel.transform, "Next", ftue, "NextPanel");
            // Label is called here with 0 and the literal "NEXT", in place of a Row.
            Set(ftue, "buttonText", Label(next.transform, "Label", 0, "NEXT"));
            Set(ftue, "ftueData", steps);
            Set(ftue, "upgradesFTUE", Data<FTUEPanelData>(("panel", upgradesStep), ("animator", upgradesStep.Add<Animator>()), ("animToPlay", "Show")));
        }

        static FirstPurchasePackage BuildCurrency(GameObject panel)
        {
            // The label is built before the Animator, because the tuple arguments are evaluated
            // left to right.
            panel.Add<UI_Currency>(("coinsText", Label(panel.transform, "Coins")), ("animator", panel.Add<Animator>()));
            // The first purchase offer's button (it shows itself while the offer runs).
            var fpp = Button(panel.transform, "SpecialOffer", null, null, Row.SpecialOffer);
            ((RectTransform)fpp.transform).anchorMin = ((RectTransform)fpp.transform).anchorMax = new Vector2(0.1f, 0.95f);
            // fppGamesUntilReady is set to 3. Timer is the label the package is given for its
            // countdown.
            var package = fpp.gameObject.Add<FirstPurchasePackage>(("timerText", Label(fpp.transform, "Timer")), ("fppGamesUntilReady", 3));
            // The button is wired only after FirstPurchasePackage has been added, since that
            // component is the target.
            fpp.Wire(package, "OpenFPP");
            return package;
        }
    
        // The popups panel: one window per PopupIDs, each with the buttons that confirm or cancel it.
        static PopupWindowUI BuildPopups(GameObject panel, FirstPurchasePackage package)
        {
            var windows = Ui("Windows", panel.transform);
            // PopupSystem is a sibling of the panel under the panel's parent, just like
            // SettingsController.
            var popups = Ui("PopupSystem", panel.transform.parent).Add<PopupWindowUI>();
            // The local function creates a window under Windows, named by its id. Only when
            // message is true does it add PopupMessageBase with Title and Body labels. That is why
            // only Default and YesNo call GetComponent<PopupMessageBase>().
            GameObject Window(PopupWindowContainer.PopupIDs id, bool message = true)
            {
                var w = Ui(id.ToString(), windows.transform, false);
                if (message) w.Add<PopupMessageBase>(("titleText", Label(w.transform, "Title")), ("bodyText", Label(w.transform, "Body")));
                return w;
            }
            var ok = Window(PopupWindowContainer.PopupIDs.Default);
            Set(ok.GetComponent<PopupMessageBase>(), "buttonText", Label(Button(ok.transform, "Ok", popups, "PopupConfirmed").transform, "Label"));
            var yesNo = Window(PopupWindowContainer.PopupIDs.YesNo);
            Set(yesNo.GetComponent<PopupMessageBase>(), "buttonText", Label(Button(yesNo.transform, "Yes", popups, "PopupConfirmed").transform, "Label"));
            Button(yesNo.transform, "No", popups, "PopupCancelled", Row.No);
            var loading = Window(PopupWindowContainer.PopupIDs.Loading);

            var rateUs = Window(PopupWindowContainer.PopupIDs.RateUs, false);
            var rate = rateUs.Add<RateMePopup>();
            var enjoying = Ui("Enjoying", rateUs.transform);
            Label(enjoying.transform, "Question", Row.EnjoyingTheGame);
            Button(enjoying.transform, "Yes", null, null, Row.Yes).Wire(rate, "RateMeSeen");
            var later = Button(enjoying.transform, "Later", rate, "RateMeLater", Row.Later);
            // Later runs two handlers: RateMeLater on the popup, then Hide on the popup system.
            later.Wire(popups, "Hide");
            var dislike = Ui("Dislike", rateUs.transform);
            // The three feedback buttons share SendFeedback and are told apart by the arguments
            // "0", "1" and "2".
            Button(dislike.transform, "NotFun", rate, "SendFeedback", Row.NotFun, "0");
            Button(dislike.transform, "TooManyAds", rate, "SendFeedback", Row.TooManyAds, "1");
            Button(dislike.transform, "TooHard", rate, "SendFeedback", Row.TooHard, "2");
            Button(enjoying.transform, "No", null, null, Row.No);
            var rateUsPanel = Ui("RateUs", rateUs.transform);
            Button(rateUsPanel.transform, "Rate", rate, "RateMeSeen", Row.RateUs).Wire(popups, "Hide");
            Set(rate, "enjoyingPanel", enjoying); Set(rate, "rateUsPanel", rateUsPanel); Set(rate, "dislikePanel", dislike); Set(rate, "laterButton", later.gameObject);
            // "Yes" moves on to rating, "No" to the feedback choices, as the panels' own buttons would.
            enjoying.transform.Find("Yes").GetComponent<Button>().Wire(rateUsPanel, "SetActive", 0, "True").Wire(enjoying, "SetActive", 0, "False");
            enjoying.transform.Find("No").GetComponent<Button>().Wire(dislike, "SetActive", 0, "True").Wire(enjoying, "SetActive", 0, "False");

            var subscription = Window(PopupWindowContainer.PopupIDs.Subscription, false);
            var subscribe = Button(subscription.transform, "Subscribe", null, null);
            // The IAP_ID string is the product id given to this purchase button.
            var subscribeButton = subscribe.gameObject.Add<IAPPurchaseButton>(("IAP_ID", "ghostpop_subscription"));
            subscribe.Wire(subscribeButton, "PurchaseIAP");
            Button(subscription.transform, "Close", popups, "PopupCancelled", Row.Close);

            var fpp = Window(PopupWindowContainer.PopupIDs.FPP, false);
            Label(fpp.transform, "Title", Row.SpecialOffer);
            // Buy calls the package built by BuildCurrency and then confirms the popup.
            // BuildCurrency must therefore run first, so it can supply the package.
            Button(fpp.transform, "Buy", package, "PurchaseIAP", Row.Buy).Wire(popups, "PopupConfirmed");
            Button(fpp.transform, "Close", popups, "PopupCancelled", Row.Close);

            var update = Window(PopupWindowContainer.PopupIDs.Update, false);
            var updatePopup = update.Add<UpdatePopup>();
            Label(update.transform, "Title", Row.UpdateAvailable);
            // The Store button triggers StoreSnap on UpdatePopup and then PopupConfirmed.
            Button(update.transform, "Store", updatePopup, "StoreSnap", Row.Store).Wire(popups, "PopupConfirmed");
            Button(update.transform, "Close", popups, "PopupCancelled", Row.Close);

            var free = Window(PopupWindowContainer.PopupIDs.FreeCharacter, false);
            // The two location transforms are empty children, passed in as places to put the
            // character and the torch.
            var freePopup = free.Add<FreeCharacterPopup>(("characterLocation", Go("CharacterLocation", free.transform).transform), ("torchLocation", Go("TorchLocation", free.transform).transform));
            Label(free.transform, "Title", Row.NewCharacterUnlocked);
            Button(free.transform, "Equip", popups, "PopupConfirmed", Row.Equip);
            Button(free.transform, "Close", popups, "PopupCancelled", Row.Close);

            var jackpotWindow = Window(PopupWindowContainer.PopupIDs.Jackpot, false);
            var jackpotAnimator = jackpotWindow.Add<Animator>();
            // DetermineJackpot fires at 1.5 seconds and RefreshCoinsEarned at 2 seconds. Their
            // times fix their order within the Spin clip.
            jackpotAnimator.runtimeAnimatorController = new RuntimeAnimatorController { defaultState = "Idle" }
                .On("Spin", "Spin", (1.5f, "DetermineJackpot"), (2f, "RefreshCoinsEarned"));
            var jackpot = jackpotWindow.Add<UI_Jackpot>(("jackpotAnimator", jackpotAnimator));
            Label(jackpotWindow.transform, "Title", Row.Jackpot);
            Set(jackpot, "watchAdButton", Button(jackpotWindow.transform, "Spin", jackpot, "WatchAd", Row.Spin));
            // Collect and Close both call PopupOff, but they are stored as separate fields.
            Set(jackpot, "sweetButton", Button(jackpotWindow.transform, "Collect", jackpot, "PopupOff", Row.Collect));
            Set(jackpot, "dismissButton", Button(jackpotWindow.transform, "Close", jackpot, "PopupOff", Row.Close));

            // The container receives all nine windows, in the order they were built above.
            var container = windows.Add<PopupWindowContainer>(("windows", new[] { ok, yesNo, loading, rateUs, subscription, fpp, update, free, jackpotWindow }));
            Set(popups, "container", container);
            return popups;
        }
    }
}
