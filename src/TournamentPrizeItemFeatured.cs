/*
 * A prize tier that adds an optional store-page link on top of the regular prize display.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class TournamentPrizeItemFeatured : TournamentPrizeItem
{
	[SerializeField]
	private GameObject[] enableIfStoreUrlIsValid;

	private DuelsManager.FeaturedPrizeInfo prizeInfo;

	public void Init(DuelsManager _duelsManager, DuelsManager.GetCommonResponse_PrizeBundle _prizeBundle, DuelsManager.FeaturedPrizeInfo _prizeInfo)
	{
		prizeInfo = _prizeInfo;

		// The link objects appear only when prize info exists and has a non-empty store URL. Base
		// Init then fills the shared fields.
		bool enableStoreUrl = prizeInfo != null && !string.IsNullOrEmpty(prizeInfo.storePageUrl);

		for (int i = 0; i < enableIfStoreUrlIsValid.Length; ++i)
		{
			enableIfStoreUrlIsValid[i].SetActive(enableStoreUrl);
		}

		Init(_duelsManager, _prizeBundle);
	}

	public void OpenStoreURL()
	{
		// This only checks that prize info exists. Init already hides the link objects when the
		// URL is empty.
		if (prizeInfo != null)
		{
			Application.OpenURL(prizeInfo.storePageUrl);
		}
	}
}
