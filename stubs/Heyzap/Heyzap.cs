// Stand-in for the Heyzap ads SDK (mediation of ad networks). No network is asked: Fetch makes
// an ad available at once, and Show plays it to the end at once, telling the display listener
// what the SDK tells it for an ad watched through:
//   interstitial: "show", then "hide";
//   incentivized: "show", then "incentivized_result_complete", then "hide".
// A shown ad is used up: it is not available until it is fetched again. As in the SDK, unless
// Start was given FLAG_DISABLE_AUTOMATIC_FETCHING, the SDK itself fetches the next interstitial
// (here: at the start of the next frame); incentivized ads are only fetched when the game asks.
// Every ad shown is recorded in HeyzapAds.Shown and logged.
using System.Collections.Generic;
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public delegate void NetworkCallbackListener(string network, string callback);

        public const int FLAG_DISABLE_AUTOMATIC_FETCHING = 1;

        /// <summary>The name the stand-in's ads report as their network.</summary>
        public const string StandInNetwork = "heyzap";

        static NetworkCallbackListener networkListener;

        /// <summary>Start was called.</summary>
        public static bool IsStarted { get; private set; }
        public static string PublisherId { get; private set; }
        public static int StartOptions { get; private set; }
        /// <summary>Every ad shown, in order: "interstitial:tag" or "incentivized:tag".</summary>
        public static readonly List<string> Shown = new List<string>();

        public static void Start(string publisherId, int options)
        {
            IsStarted = true;
            PublisherId = publisherId;
            StartOptions = options;
            Debug.Log("Heyzap: started (publisher " + publisherId + ", options " + options + ")");
            ReportNetwork("initialized");
        }

        public static void SetNetworkCallbackListener(NetworkCallbackListener listener) { networkListener = listener; }

        /// <summary>Once started, the stand-in answers for every network the game asks about.</summary>
        public static bool IsNetworkInitialized(string network) { return IsStarted; }

        public static void ShowMediationTestSuite()
        {
            Debug.Log("Heyzap: mediation test suite shown");
        }


        internal static void ReportNetwork(string callback)
        {
            if (networkListener != null) networkListener(StandInNetwork, callback);
        }

        // The ads of one kind, by tag; shared by the interstitial and incentivized stand-ins.
        internal sealed class AdKind
        {
            readonly string kind;
            readonly bool automaticFetching;
            readonly HashSet<string> available = new HashSet<string>();
            readonly List<string> autoFetches = new List<string>();
            System.Action<string, string> autoNotify;
            bool hooked;

            public AdKind(string kind, bool automaticFetching)
            {
                this.kind = kind;
                this.automaticFetching = automaticFetching;
            }

            public bool IsAvailable(string tag) { return available.Contains(Tag(tag)); }

            public void Fetch(string tag, System.Action<string, string> notify)
            {
                tag = Tag(tag);
                if (available.Add(tag)) notify("available", tag);
            }

            // False when there was no ad to show.
            public bool Show(string tag, System.Action<string, string> notify, params string[] states)
            {
                tag = Tag(tag);
                if (!available.Remove(tag))
                {
                    Debug.Log("Heyzap: no " + kind + " ad available to show (" + tag + ")");
                    notify("failed", tag);
                    return false;
                }
                Shown.Add(kind + ":" + tag);
                Debug.Log("Heyzap: showing " + kind + " ad (" + tag + ")");
                foreach (var state in states)
                {
                    notify(state, tag);
                    ReportNetwork(state);
                }
                if (automaticFetching && IsStarted && (StartOptions & FLAG_DISABLE_AUTOMATIC_FETCHING) == 0)
                    ScheduleAutoFetch(tag, notify);
                return true;
            }

            // The SDK's own fetch of the next ad, on the game's thread at the next frame.
            void ScheduleAutoFetch(string tag, System.Action<string, string> notify)
            {
                autoNotify = notify;
                if (!autoFetches.Contains(tag)) autoFetches.Add(tag);
                if (hooked) return;
                hooked = true;
                Engine.BeforeUpdate += RunAutoFetches;
            }

            void RunAutoFetches()
            {
                if (autoFetches.Count == 0) return;
                var tags = autoFetches.ToArray();
                autoFetches.Clear();
                foreach (var tag in tags)
                    if (!IsAvailable(tag)) Fetch(tag, autoNotify);
            }

            static string Tag(string tag) { return string.IsNullOrEmpty(tag) ? "default" : tag; }
        }
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static AdDisplayListener listener;
        static readonly HeyzapAds.AdKind ads = new HeyzapAds.AdKind("interstitial", true);

        public static void SetDisplayListener(AdDisplayListener displayListener) { listener = displayListener; }
        public static bool IsAvailable() { return ads.IsAvailable(null); }
        public static bool IsAvailable(string tag) { return ads.IsAvailable(tag); }
        public static void Fetch() { ads.Fetch(null, Notify); }
        public static void Fetch(string tag) { ads.Fetch(tag, Notify); }
        public static void Show() { ads.Show(null, Notify, "show", "hide"); }

        static void Notify(string state, string tag) { if (listener != null) listener(state, tag); }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static AdDisplayListener listener;
        static readonly HeyzapAds.AdKind ads = new HeyzapAds.AdKind("incentivized", false);

        public static void SetDisplayListener(AdDisplayListener displayListener) { listener = displayListener; }
        public static bool IsAvailable() { return ads.IsAvailable(null); }
        public static bool IsAvailable(string tag) { return ads.IsAvailable(tag); }
        public static void Fetch() { ads.Fetch(null, Notify); }
        public static void Fetch(string tag) { ads.Fetch(tag, Notify); }
        public static void Show() { ads.Show(null, Notify, "show", "incentivized_result_complete", "hide"); }

        static void Notify(string state, string tag) { if (listener != null) listener(state, tag); }
    }
}
