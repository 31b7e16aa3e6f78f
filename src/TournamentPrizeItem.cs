/*
 * Shows one prize tier: title, description, rank range and image. Init is called directly or
 * through the featured subclass, which fills its own fields first. The bundle stays in prizeBundle
 * so TournamentDetails can sort tiers by rankFrom.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentPrizeItem : MonoBehaviour
{
	[SerializeField]
	protected RawImage image;
	[SerializeField]
	protected Text titleLabel;
	[SerializeField]
	protected Text descriptionLabel;
	[SerializeField]
	protected Text rankLabel;

	protected DuelsManager duelsManager;
	internal DuelsManager.GetCommonResponse_PrizeBundle prizeBundle;

	public void Init(DuelsManager _duelsManager, DuelsManager.GetCommonResponse_PrizeBundle _prizeBundle)
	{
		prizeBundle = _prizeBundle;
		duelsManager = _duelsManager;

		if (titleLabel != null)
		{
			titleLabel.text = prizeBundle.title;
		}

		if (descriptionLabel != null)
		{
			descriptionLabel.text = prizeBundle.description;
		}

		if (rankLabel != null)
		{
			// A single-rank tier shows just that rank, such as "3". A tier from 4 to 10 shows "4 -
			// 10".
			if (prizeBundle.rankTo == prizeBundle.rankFrom)
			{
				rankLabel.text = prizeBundle.rankTo.ToString();
			}
			else
			{
				rankLabel.text = prizeBundle.rankFrom + " - " + prizeBundle.rankTo;
			}
		}

		if (image != null)
		{
			// No image is requested when the bundle lists no prize ids, and only the first id is
			// examined.
			if (prizeBundle.prizeIds != null && prizeBundle.prizeIds.Length > 0)
			{
				string prizeId = prizeBundle.prizeIds[0].ToLower();

				// Three fixed id fragments map to built-in coin images. Any other id falls back to
				// the bundle's imageUrl.
				if (prizeId.Contains("48ca8834"))
				{
					_duelsManager.GetImageByName(image, "DuelsPrize_CoinsSmall");
				}
				else if (prizeId.Contains("f4767ea4"))
				{
					_duelsManager.GetImageByName(image, "DuelsPrize_CoinsMedium");
				}
				else if (prizeId.Contains("404154a9"))
				{
					_duelsManager.GetImageByName(image, "DuelsPrize_CoinsLarge");
				}
				else
				{
					string imageUrl = prizeBundle.imageUrl;

					if (!string.IsNullOrEmpty(imageUrl))
					{
						// A value starting with "http" is fetched as a URL. Anything else is
						// loaded as a named image.
						if (imageUrl.StartsWith("http", System.StringComparison.CurrentCulture))
						{
							_duelsManager.GetImageFromURL(image, imageUrl);
						}
						else
						{
							_duelsManager.GetImageByName(image, imageUrl);
						}
					}
				}
			}
		}
	}
}
