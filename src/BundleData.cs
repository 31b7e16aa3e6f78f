/*
 * Describes the cross-promoted apps and holds a weighted set of them as a bundle asset. PromoData
 * keeps store IDs, platform flags and the names of sprites, animated textures and video clips. The
 * popup later loads those assets by name from the loaded bundle, and PromoDataObject exposes one
 * weighted set as a ScriptableObject.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// simple attribute to allow UnityEngine.Object to be drawn in the inspector as a string
/// </summary>
public class ObjectNameAttribute : PropertyAttribute
{
	// Attributes
	public System.Type type;

	// Constructors
	public ObjectNameAttribute(System.Type _type)
	{
		this.type = _type;
	}
}

[System.Serializable]
public class PromoData
{
	[Header("Name is only used for sorting and display in editor.")]
	public string appName = "GAMENAME";

	/// <summary>
	/// Keyed by the bundle identifier of the app showing the promo and rebuilt from a CSV by
	/// CrossPromoPopUp.UpdateBundleInfo.
	/// </summary>
	public Dictionary<string, string> tenjinCodes;

	public string iOSBundleID = "com.sysalio.APP";
	public string appleID = "#############";

	public string androidBundleID = "com.sysalio.APP";

	public bool iOS = true;
	public bool android;

	[ObjectName(typeof(Sprite))] public string bannerSprite;
	[ObjectName(typeof(Sprite))] public string promoPanelSprite;
	[ObjectName(typeof(Sprite))] public string smallIconSprite;
	[ObjectName(typeof(AnimatedTextureData))] public string animatedIconTexture;
	public string videoClipName;

	public PromoData()
	{
	}

	/// <summary>
	/// These getters return Android values only, so iOS IDs and flags play no part in filtering.
	/// </summary>
	public string GetPlatformDependantBundleID()
	{
		return androidBundleID;
	}

	public string GetPlatformDependantURL()
	{
		return string.Empty;
	}

	public bool GetPlatformSupport()
	{
		return android;
	}

	/// <summary>
	/// True only when the clip's file exists at the path the loader builds from its name.
	/// </summary>
	public bool IsVideoAvailable()
	{
		return File.Exists(CrossPromoBundleLoader.inst.VideoFileLocation(videoClipName));
	}
}

[System.Serializable]
public class PromoDataProbabilitySet : ProbabilitySet<PromoData>
{
	public PromoDataProbabilitySet(PromoData _data) : base(_data)
	{
	}
}

[CreateAssetMenu(fileName = "Data", menuName = "AdDataScriptable", order = 1)]
public class PromoDataObject : ScriptableObject
{
	public PromoDataProbabilitySet adInfo;
}
