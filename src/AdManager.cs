/*
 * Wraps the Heyzap ad SDK as a scene singleton. Start registers the instance, starts the SDK only
 * for the first instance in the process through the static hasInit flag, and pre-fetches an
 * interstitial and an incentivized ad. The static Show methods set GameManager.watchingAd and
 * lastWatchAdEndTime before showing. They then install a display listener that clears both on each
 * end state and calls the caller's callbacks. Failed fetches are retried through FetchAdAfter, a
 * coroutine run on the instance, so an instance must exist before those listeners fire.
 */
using System;
using System.Collections;
using UnityEngine;
using Heyzap;

public class AdManager : MonoBehaviour

{
	private DebugLogging logger;

	/// <summary>
	/// Static, so it outlives an AdManager destroyed on a scene reload; a later instance skips
	/// HeyzapAds.Start.
	/// </summary>
	private static bool hasInit;

	public static AdManager instance
	{
		get;
		private set;
	}

	public AdManager()
	{
		this.logger = new DebugLogging(DebugLogging.DebugTypes.None);
	}

	private void Start()
	{
		// Unity's bool conversion is false for a destroyed object, so a leftover reference from an
		// unloaded scene does not trigger this throw.
		if (AdManager.instance)
		{
			throw new UnityException("Singleton instance already exists");
		}
		AdManager.instance = this;
		HeyzapAds.NetworkCallbackListener networkCallbackListener = new HeyzapAds.NetworkCallbackListener(delegate(string network, string callback)
		{
		});
		HeyzapAds.SetNetworkCallbackListener(networkCallbackListener);
		if (!AdManager.hasInit)
		{
			HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", 0);
		}
		// Fetch only when nothing is cached, so a repeated Start does not request an ad that is
		// already ready.
		if (!HZInterstitialAd.IsAvailable())
		{
			HZInterstitialAd.Fetch();
		}
		if (!HZIncentivizedAd.IsAvailable())
		{
			HZIncentivizedAd.Fetch();
		}
		AdManager.hasInit = true;
	}

	public static void ShowVideoAd(Action successCallback, Action failedToShowAdCallback, Action userCancelledAdCallBack)
	{
		// Set before Show so GameManager sees an ad in progress at once; every outcome below
		// clears the flag and stamps the end time.
		GameManager.watchingAd = true;
		GameManager.lastWatchAdEndTime = Time.time;
		HZIncentivizedAd.AdDisplayListener adDisplayListener = delegate(string state, string tag)
		{
			// successCallback is called without a null check, unlike the other two callbacks, so
			// callers must pass one. A new ad is then fetched for the next show.
			if (state.Equals("incentivized_result_complete"))
			{
				GameManager.watchingAd = false;
				GameManager.lastWatchAdEndTime = Time.time;
				successCallback();
				HZIncentivizedAd.Fetch();
			}
			if (state.Equals("incentivized_result_incomplete"))
			{
				GameManager.watchingAd = false;
				GameManager.lastWatchAdEndTime = Time.time;
				if (userCancelledAdCallBack != null)
				{
					userCancelledAdCallBack();
				}
				HZIncentivizedAd.Fetch();
			}
			// If any network checked by HZInitialized is up, refetch at once; otherwise retry in
			// 60 seconds with adType 1, the incentivized type.
			if (state.Equals("fetch_failed"))
			{
				GameManager.watchingAd = false;
				GameManager.lastWatchAdEndTime = Time.time;
				if (failedToShowAdCallback != null)
				{
					failedToShowAdCallback();
				}
				if (AdManager.HZInitialized())
				{
					HZIncentivizedAd.Fetch();
				}
				else
				{
					AdManager.instance.StartCoroutine(AdManager.FetchAdAfter(60f, 1));
				}
			}
			if (state.Equals("audio_starting"))
			{
			}
			if (state.Equals("audio_finished"))
			{
			}
		};
		// Installed on every call, so the listener captures this call's callbacks.
		HZIncentivizedAd.SetDisplayListener(adDisplayListener);
		if (HZIncentivizedAd.IsAvailable())
		{
			HZIncentivizedAd.Show();
		}
		else
		{
			// No cached ad: report failure immediately and clear the flags; no fetch is started
			// from this path.
			GameManager.watchingAd = false;
			GameManager.lastWatchAdEndTime = Time.time;
			if (failedToShowAdCallback != null)
			{
				failedToShowAdCallback();
			}
		}
	}

	public static void ShowIntersitialAd(Action AdShownCallback = null, Action AdFailCallback = null)
	{
		// With no-ads saved or an active subscription, nothing runs, not even AdShownCallback, so
		// callers cannot rely on a callback to continue.
		bool flag = SaveData.GetNoAds() || GameManager.IsSubscriptionActive;
		if (!flag)
		{
			GameManager.watchingAd = true;
			GameManager.lastWatchAdEndTime = Time.time;
			HZInterstitialAd.AdDisplayListener adDisplayListener = delegate(string state, string tag)
			{
				// Interstitial fetch failures always retry after 60 seconds, whatever the network
				// state.
				if (state.Equals("fetch_failed"))
				{
					if (AdFailCallback != null)
					{
						AdFailCallback();
					}
					GameManager.watchingAd = false;
					GameManager.lastWatchAdEndTime = Time.time;
					AdManager.instance.StartCoroutine(AdManager.FetchAdAfter(60f, 0));
				}
				if (state.Equals("audio_starting"))
				{
				}
				// The end of ad audio triggers the next interstitial fetch: after 1 second when a
				// network is initialized, otherwise after 60.
				if (state.Equals("audio_finished"))
				{
					if (AdManager.HZInitialized())
					{
						AdManager.instance.StartCoroutine(AdManager.FetchAdAfter(1f, 0));
					}
					else
					{
						AdManager.instance.StartCoroutine(AdManager.FetchAdAfter(60f, 0));
					}
				}
				// dismiss, banner-dismiss and hide are handled the same way, and each one that
				// arrives runs AdShownCallback again.
				if (state.Equals("dismiss"))
				{
					if (AdShownCallback != null)
					{
						AdShownCallback();
					}
					GameManager.watchingAd = false;
					GameManager.lastWatchAdEndTime = Time.time;
				}
				if (state.Equals("banner-dismiss"))
				{
					if (AdShownCallback != null)
					{
						AdShownCallback();
					}
					GameManager.watchingAd = false;
					GameManager.lastWatchAdEndTime = Time.time;
				}
				if (state.Equals("hide"))
				{
					if (AdShownCallback != null)
					{
						AdShownCallback();
					}
					GameManager.watchingAd = false;
					GameManager.lastWatchAdEndTime = Time.time;
				}
			};
			// When IsFPPPurchased is true, no ad is shown, but the flow reports success as if one
			// had been.
			bool flag2 = !SaveData.IsFPPPurchased();
			if (flag2)
			{
				HZInterstitialAd.SetDisplayListener(adDisplayListener);
				if (HZInterstitialAd.IsAvailable())
				{
					HZInterstitialAd.Show();
				}
				else
				{
					if (AdFailCallback != null)
					{
						AdFailCallback();
					}
					GameManager.watchingAd = false;
					GameManager.lastWatchAdEndTime = Time.time;
				}
			}
			else
			{
				if (AdShownCallback != null)
				{
					AdShownCallback();
				}
				GameManager.watchingAd = false;
				GameManager.lastWatchAdEndTime = Time.time;
			}
		}
	}

	public static bool IncentivizedAdAvaialable()
	{
		return HZIncentivizedAd.IsAvailable();
	}

	public static bool InterstitialAdAvailable()
	{
		return HZInterstitialAd.IsAvailable();
	}

	/// <summary>
	/// True as soon as one of admob, adcolony, vungle or unityads reports initialized, checked in
	/// that order.
	/// </summary>
	public static bool HZInitialized()
	{
		bool initialized;
		if (HeyzapAds.IsNetworkInitialized("admob"))
		{
			initialized = true;
		}
		else
		{
			if (HeyzapAds.IsNetworkInitialized("adcolony"))
			{
				initialized = true;
			}
			else
			{
				if (HeyzapAds.IsNetworkInitialized("vungle"))
				{
					initialized = true;
				}
				else
				{
					initialized = HeyzapAds.IsNetworkInitialized("unityads");
				}
			}
		}
		return initialized;
	}

	public static void RequestIncentivizedAd()
	{
		HZIncentivizedAd.Fetch();
	}

	public void ShowHeyzap()
	{
		HeyzapAds.ShowMediationTestSuite();
	}

	/// <summary>
	/// WaitForSeconds uses scaled time, so a timeScale of 0 holds the fetch back. adType 0 fetches
	/// an interstitial and 1 an incentivized ad; any other value does nothing.
	/// </summary>
	private static IEnumerator FetchAdAfter(float seconds, int adType)
	{
		yield return new WaitForSeconds(seconds);
		if (adType == 0)
		{
			HZInterstitialAd.Fetch();
		}
		if (adType == 1)
		{
			HZIncentivizedAd.Fetch();
		}
	}
}
