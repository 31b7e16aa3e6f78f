// The cross-promotion part of the scene: the bundle loader and the assets of the default
// promo bundle, registered under its file path. The loader fetches from cloud storage (which
// has no internet here, so the default bundle is used), builds the promo canvas and panel from
// the bundle, and the startup script opens the promo panel on a later start.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using static Host.SceneKit;

namespace Host
{
    static partial class Scene
    {
        /// <summary>
        /// The maker's games the bundle promotes, with their weights in percent; this game is
        /// among them (the popup leaves it out). Animated ones have a sprite-sheet icon.
        /// </summary>
        static readonly (string name, string id, float weight, bool animated)[] Promos =
        {
            ("Night Path", "com.example.nightpath", 20f, false),
            ("Ghost Racer", "com.example.ghostracer", 35f, true),
            ("Moon Miner", "com.example.moonminer", 25f, false),
            ("Pixel Pets", "com.example.pixelpets", 15f, false),
            ("Star Smash", "com.example.starsmash", 5f, true),
        };

        /// <summary>Tenjin campaign codes: a row per promoting game, a column per promoted game.</summary>
        const string TenjinCodes =
            "app,com.example.nightpath,com.example.ghostracer,com.example.moonminer,com.example.pixelpets,com.example.starsmash\n" +
            "com.example.nightpath,,np2gr,np2mm,np2pp,np2ss\n" +
            "com.example.ghostracer,gr2np,,gr2mm,gr2pp,gr2ss\n";

        static GameObject BuildCrossPromo()
        {
            var root = Go("CrossPromo");
            root.Add<CrossPromoBundleLoader>(("loadType", CrossPromoBundleLoader.LoadType.cloudStorage), ("generateCrossPromoGameObjects", true),
                ("cloudStorageURL", "https://crosspromo.example.com"), ("localNetworkURL", "http://127.0.0.1:8080"));
            root.Add<CrossPromoPanelPopupOnStartup>();

            var assets = new Dictionary<string, Object>
            {
                ["CrossPromoCanvas"] = PromoCanvas(),
                ["PNL_CrossPromo"] = PromoPanel(),
                ["TenjinCodesAndroid.csv"] = new TextAsset(TenjinCodes) { name = "TenjinCodesAndroid" },
            };
            var data = ScriptableObject.CreateInstance<PromoDataObject>();
            data.name = "PromoData";
            foreach (var (name, id, weight, animated) in Promos)
            {
                string key = name.Replace(" ", "");
                foreach (var kind in new[] { "Banner", "Panel", "Icon" }) assets[key + "_" + kind] = PromoSprite(key + "_" + kind);
                var promo = Data<PromoData>(("appName", name), ("iOSBundleID", id), ("androidBundleID", id), ("android", true),
                    ("bannerSprite", key + "_Banner"), ("promoPanelSprite", key + "_Panel"), ("smallIconSprite", key + "_Icon"), ("videoClipName", ""),
                    ("animatedIconTexture", animated ? key + "_IconSheet" : ""));
                if (animated) assets[key + "_IconSheet"] = Sheet(key + "_IconSheet");
                if (data.adInfo == null) data.adInfo = new PromoDataProbabilitySet(promo);
                else data.adInfo.Add(promo);
                data.adInfo.weightings[data.adInfo.count - 1] = weight;
            }
            assets["PromoData"] = data;
            AssetBundle.Registered[Path.Combine(Application.streamingAssetsPath, "Android", "crosspromo")] = assets;
            return root;
        }

        static Sprite PromoSprite(string name)
        {
            return UnityEngine.Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        }

        // An icon animation: a sheet of 4 × 2 frames at 12 frames a second.
        static AnimatedTextureData Sheet(string name)
        {
            var sheet = ScriptableObject.CreateInstance<AnimatedTextureData>();
            sheet.name = name;
            sheet.Texture = new Texture2D(16, 8) { name = name };
            sheet.frameRate = 12f; sheet.xFrames = 4; sheet.yFrames = 2; sheet.FrameCount = 8;
            return sheet;
        }

        static GameObject PromoCanvas()
        {
            var canvas = Prefab("CrossPromoCanvas", ui: true);
            canvas.Add<Canvas>();
            canvas.Add<CanvasScaler>(("m_ReferenceResolution", new Vector2(1080f, 1920f)));
            return canvas;
        }

        // The popup: three windows (triple banners, a promo panel, a small icon), each shown alone.
        static GameObject PromoPanel()
        {
            var panel = Prefab("PNL_CrossPromo", ui: true);
            var popup = panel.Add<CrossPromoPopUp>();
            var video = Go("Video", panel.transform);

            var triple = Ui("tripleWindow", panel.transform, false);
            Label(triple.transform, "Title", Row.MoreGames);
            var banners = Enumerable.Range(1, 3).Select(i => Button(triple.transform, "Banner" + i, null, null).GetComponent<Image>()).ToArray();
            Button(triple.transform, "Close", popup, "ClosePopup", Row.Close);

            var window = Ui("panelWindow", panel.transform, false);
            var promo = Button(window.transform, "Promo", null, null);
            Button(window.transform, "Close", popup, "ClosePopup", Row.Close);

            var icon = Ui("iconWindow", panel.transform, false);
            var staticIcon = Ui("staticIconPanel", icon.transform);
            var animatedIcon = Ui("animatedIconPanel", icon.transform, false);
            var sheet = Ui("animatedImage", animatedIcon.transform).Add<RawImage>();
            var iconButton = Button(icon.transform, "Icon", null, null);

            Set(popup, "mediaPlayerCtrl", video.Add<MediaPlayerCtrl>());
            Set(popup, "videoPlayer", video.Add<VideoPlayer>());
            Set(popup, "tripleWindow", triple);
            Set(popup, "tripleImages", banners);
            Set(popup, "panelWindow", window);
            Set(popup, "panelImage", promo.GetComponent<Image>());
            Set(popup, "panelButton", promo);
            Set(popup, "iconWindow", icon);
            Set(popup, "staticIconPanel", staticIcon);
            Set(popup, "animatedIconPanel", animatedIcon);
            Set(popup, "iconImage", Ui("iconImage", staticIcon.transform).Add<Image>());
            Set(popup, "animatedImage", sheet.gameObject.Add<AnimateTexture>(("image", sheet)));
            Set(popup, "gameNameTextFields", new[] { Label(iconButton.transform, "GameName") });
            Set(popup, "iconButton", iconButton);
            return panel;
        }
    }
}
