/*
 * Works out the player's country as a Regions value. It reads the country code of the Android
 * default locale, stores it in PlayerPrefs and matches it against the enum member names. The match
 * is cached in a static field, so later calls skip the platform query.
 */
using System;
using UnityEngine;

public class RegionDetect
{
	public enum Regions : int
	{
		Unknown = 0,
		US,
		CA,
		AU,		// Australia
		GB,		// United Kingdom
		BE,
		NZ,		// New Zealand
		ES,		// Spain
		MX,		// Mexico
		HK,		// Hong Kong
		CN,		// China
		TW,		// Taiwan
		TH,		// Thailand
		JP,		// Japan
		BR,		// Brasil
		FR,		// France
		DE,		// Deutschland
		NL,		// Netherlands
		IT,		// Italy
		RU,		// Russia
		CH,		// Switzerland
		AR,		// Argentina
		BO,		// Bolivia
		CL,		// Chile
		CO,		// Colombia
		PA,		// Panama
		PR,		// Puerto Rico
		UY,		// Uruguay
		VE,		// Venezuela
		PE,		// Peru
		Count
	}

	private static Regions currentRegion = Regions.Unknown;
	private const string playerPrefsKey_Region = "Region";

	public static Regions GetRegion()
	{
		// Unknown also means "not looked up yet". If the stored code matches no member, the field
		// stays Unknown and every call queries the locale again.
		if (currentRegion == Regions.Unknown)
		{
			GetAndroidRegion();

			string region = PlayerPrefs.GetString(playerPrefsKey_Region).ToUpper();
			// The loop starts after Unknown and stops before Count, so only country members can
			// match. The comparison is exact against the upper-cased stored string, so "gb"
			// becomes "GB" and matches Regions.GB.
			for (Regions r = Regions.US; r < Regions.Count; ++r)
			{
				if (r.ToString() == region)
				{
					currentRegion = r;
					break;
				}
			}

			PlayerPrefs.SetString("Reg", region);
		}

		return currentRegion;
	}

	private static void GetAndroidRegion()
	{
		AndroidJavaClass clsLocale = new AndroidJavaClass("java.util.Locale");
		AndroidJavaObject objLocale = clsLocale.CallStatic<AndroidJavaObject>("getDefault");
		string country = objLocale.Call<string>("getCountry");

		PlayerPrefs.SetString(playerPrefsKey_Region, country);
	}
}
