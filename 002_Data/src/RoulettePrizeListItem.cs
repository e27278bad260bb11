/*
 * One prize row of a roulette. The shop overload fills name, description, icon and play marker
 * from an MstShop. When the roulette's related event has a king trend for the shop's facility, it
 * also shows a bonus label worded by event type. The item overload fills the same fields from an
 * MstItem with no bonus and no play marker, and leaves roulette unset.
 */
using UnityEngine;
using Model;

public class RoulettePrizeListItem : MonoBehaviour
{
	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel detailLabel;

	[SerializeField]
	private UI2DSprite icon;

	[SerializeField]
	private GameObject actionIcon;

	[SerializeField]
	private GameObject bonusObject;

	[SerializeField]
	private UILabel bonusLabel;

	OprRoulette roulette;

	public void Initialize(MstShop mstShop, OprRoulette roulette)
	{
		// Must be stored before FindKingTrend, which reads it.
		this.roulette = roulette;

		titleLabel.text = mstShop.Name;
		detailLabel.text = mstShop.Description;
		// The icon is assigned in the callback whenever the asset manager delivers the sprite.
		SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(mstShop.ImagePath, (s) => { icon.sprite2D = s; });
		actionIcon.SetActive(mstShop.Playable);
		// Hidden first so a reused row loses an earlier bonus when no trend matches.
		bonusObject.SetActive(false);

		var trend = FindKingTrend(mstShop);
		if (trend != null)
		{
			bonusObject.SetActive(true);
			SetBonusLabel(trend);
		}
	}

	public void Initialize(MstItem mstItem)
	{
		titleLabel.text = mstItem.Name;
		detailLabel.text = mstItem.Description;
		bonusObject.SetActive(false);
		SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(mstItem.ImagePath, (s) => { icon.sprite2D = s; });
		actionIcon.SetActive(false);
	}

	private EvtKingTrend FindKingTrend(MstShop mstShop)
	{
		// Without the flag or a trend list there is no bonus; otherwise the trend whose facility
		// id equals the shop's facility id is returned, or null when none does.
		if (!roulette.kingTrendFlg)
		{
			return null;
		}

		if (roulette.relatedEvent.kingTrends == null)
		{
			return null;
		}

		return roulette.relatedEvent.kingTrends.Find(k => k.mstFacilityId == mstShop.MstFacility.Id);
	}

	private void SetBonusLabel(EvtKingTrend trend)
	{
		string text = string.Empty;
		// Rate as a whole percent, truncated: 0.25 becomes 25 and 0.157 becomes 15.
		int rate = (int)(trend.rate * 100);

		// Parade, Business and Balloon each have a point text and a rate text; any other event
		// type, or a trend that is neither point nor rate type, leaves the label empty.
		switch (roulette.relatedEvent.eventType)
		{
			case OprRoulette.RelatedEventType.Parade:
				if (trend.IsPointType)
				{
					text = Localization.Format("RoulettePrizeListItem.Parade.Point", trend.point, trend.amountMax);
				} else if (trend.IsRateType)
				{
					text = Localization.Format("RoulettePrizeListItem.Parade.Rate", rate, trend.amountMax);
				}
				break;

			case OprRoulette.RelatedEventType.Business:
				if (trend.IsPointType)
				{
					text = Localization.Format("RoulettePrizeListItem.Train.Point", trend.point, trend.amountMax);
				}
				else if (trend.IsRateType)
				{
					text = Localization.Format("RoulettePrizeListItem.Train.Rate", rate, trend.amountMax);
				}
				break;

			case OprRoulette.RelatedEventType.Balloon:
				if (trend.IsPointType)
				{
					text = Localization.Format("RoulettePrizeListItem.Balloon.Point", trend.point, trend.amountMax);
				}
				else if (trend.IsRateType)
				{
					text = Localization.Format("RoulettePrizeListItem.Balloon.Rate", rate, trend.amountMax);
				}
				break;
		}

		bonusLabel.text = text;
	}
}
