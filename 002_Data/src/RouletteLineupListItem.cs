using System;
using UnityEngine;

/// <summary>
/// Lineup row for one roulette, with banner, sale price, event-bonus banner, flavour text and end
/// date.
/// </summary>
public class RouletteLineupListItem : MonoBehaviour
{
	[SerializeField]
	private BannerLoader banner;

	[SerializeField]
	private GameObject saleObject;

	[SerializeField]
	private UILabel saleLabel;

	[SerializeField]
	private BannerLoader bonus;

	[SerializeField]
	private UILabel flavorTextLabel;

	[SerializeField]
	private GameObject endAtObject;

	[SerializeField]
	private UILabel endAtLabel;

	OprRoulette oprRoulette;

	public Action<OprRoulette> onTap;

	public void Initialize(OprRoulette roulette)
	{
		oprRoulette = roulette;

		UpdateView();
	}

	public void Refresh()
	{
		UpdateView();
	}

	private void UpdateView()
	{
		banner.LoadImage(oprRoulette.bannerImagePath, dynamicResource: true);
		UpdateSaleView();
		UpdateBonusView();
		flavorTextLabel.text = oprRoulette.flavorText;

		if( oprRoulette.endAt.HasValue )
		{
			GameTime endAt = oprRoulette.endAt.Value;
			endAtObject.SetActive( true );
			// The end date is shown in month/day hour:minute form; without one the label is
			// hidden.
			endAtLabel.text = Localization.Format( "RouletteLineupListView.Item.EndAt", endAt.ToString( "M/d H:mm" ) );
		}
		else
		{
			endAtObject.SetActive( false );
		}
	}

	private void UpdateSaleView()
	{
		// The sale tag is shown only while the sale runs and the player has not yet played it.
		bool isVisible = oprRoulette.IsSaleActive && !Game.User.IsPlayedRouletteSale( oprRoulette );
		saleObject.SetActive( isVisible );

		if( isVisible )
		{
			saleLabel.text = Localization.Format( "RouletteLineupListView.Item.Sale", oprRoulette.Sale.singlePlayPrice );
		}
	}

	private void UpdateBonusView()
	{
		OprRoulette.RelatedEventType eventType = oprRoulette.relatedEvent.eventType;
		// The bonus banner needs the trend flag and a linked event; either missing hides it.
		if (oprRoulette.kingTrendFlg && eventType != OprRoulette.RelatedEventType.NoEvent)
		{
			bonus.gameObject.SetActive(true);
			bonus.LoadImage(oprRoulette.relatedEvent.kingTrendBannerForListPath);
		}
		else
		{
			bonus.gameObject.SetActive(false);
		}
	}

	public void OnTap()
	{
		if (onTap != null)
		{
			onTap(oprRoulette);
		}
	}
}
