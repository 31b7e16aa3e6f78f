using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;
using Heyzap;

public class AdManager : MonoBehaviour

{
	private DebugLogging logger;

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
		GameManager.watchingAd = true;
		GameManager.lastWatchAdEndTime = Time.time;
		HZIncentivizedAd.AdDisplayListener adDisplayListener = delegate(string state, string tag)
		{
			bool flag = state.Equals("incentivized_result_complete");
			if (flag)
			{
				GameManager.watchingAd = false;
				GameManager.lastWatchAdEndTime = Time.time;
				successCallback();
				HZIncentivizedAd.Fetch();
			}
			bool flag2 = state.Equals("incentivized_result_incomplete");
			if (flag2)
			{
				GameManager.watchingAd = false;
				GameManager.lastWatchAdEndTime = Time.time;
				if (userCancelledAdCallBack != null)
				{
					userCancelledAdCallBack();
				}
				HZIncentivizedAd.Fetch();
			}
			bool flag3 = state.Equals("fetch_failed");
			if (flag3)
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
			bool flag4 = state.Equals("audio_starting");
			if (flag4)
			{
			}
			bool flag5 = state.Equals("audio_finished");
			if (flag5)
			{
			}
		};
		HZIncentivizedAd.SetDisplayListener(adDisplayListener);
		bool flag = HZIncentivizedAd.IsAvailable();
		if (flag)
		{
			HZIncentivizedAd.Show();
		}
		else
		{
			GameManager.watchingAd = false;
			GameManager.lastWatchAdEndTime = Time.time;
			bool flag2 = failedToShowAdCallback != null;
			if (flag2)
			{
				failedToShowAdCallback();
			}
		}
	}

	public static void ShowIntersitialAd(Action AdShownCallback = null, Action AdFailCallback = null)
	{
		bool flag = SaveData.GetNoAds() || GameManager.IsSubscriptionActive;
		if (!flag)
		{
			GameManager.watchingAd = true;
			GameManager.lastWatchAdEndTime = Time.time;
			HZInterstitialAd.AdDisplayListener adDisplayListener = delegate(string state, string tag)
			{
				bool flag16 = state.Equals("fetch_failed");
				if (flag16)
				{
					if (AdFailCallback != null)
					{
						AdFailCallback();
					}
					GameManager.watchingAd = false;
					GameManager.lastWatchAdEndTime = Time.time;
					AdManager.instance.StartCoroutine(AdManager.FetchAdAfter(60f, 0));
				}
				bool flag17 = state.Equals("audio_starting");
				if (flag17)
				{
				}
				bool flag18 = state.Equals("audio_finished");
				if (flag18)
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
				bool flag19 = state.Equals("dismiss");
				if (flag19)
				{
					if (AdShownCallback != null)
					{
						AdShownCallback();
					}
					GameManager.watchingAd = false;
					GameManager.lastWatchAdEndTime = Time.time;
				}
				bool flag20 = state.Equals("banner-dismiss");
				if (flag20)
				{
					if (AdShownCallback != null)
					{
						AdShownCallback();
					}
					GameManager.watchingAd = false;
					GameManager.lastWatchAdEndTime = Time.time;
				}
				bool flag21 = state.Equals("hide");
				if (flag21)
				{
					if (AdShownCallback != null)
					{
						AdShownCallback();
					}
					GameManager.watchingAd = false;
					GameManager.lastWatchAdEndTime = Time.time;
				}
			};
			bool flag2 = !SaveData.IsFPPPurchased();
			if (flag2)
			{
				HZInterstitialAd.SetDisplayListener(adDisplayListener);
				bool flag3 = HZInterstitialAd.IsAvailable();
				if (flag3)
				{
					HZInterstitialAd.Show();
				}
				else
				{
					bool flag4 = AdFailCallback != null;
					if (flag4)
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

	public static bool HZInitialized()
	{
		bool flag = HeyzapAds.IsNetworkInitialized("admob");
		bool flag2;
		if (flag)
		{
			flag2 = true;
		}
		else
		{
			bool flag3 = HeyzapAds.IsNetworkInitialized("adcolony");
			if (flag3)
			{
				flag2 = true;
			}
			else
			{
				bool flag4 = HeyzapAds.IsNetworkInitialized("vungle");
				if (flag4)
				{
					flag2 = true;
				}
				else
				{
					bool flag5 = HeyzapAds.IsNetworkInitialized("unityads");
					flag2 = flag5;
				}
			}
		}
		return flag2;
	}

	public static void RequestIncentivizedAd()
	{
		HZIncentivizedAd.Fetch();
	}

	public void ShowHeyzap()
	{
		HeyzapAds.ShowMediationTestSuite();
	}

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
