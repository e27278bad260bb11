/*
 * Presents the auto fuel charge window for the captain avatar and waits until it closes.
 */
using System.Collections;
using UnityEngine;

public class SequenceTradeAutoFuelCharge : SequenceBase
{
	public SequenceTradeAutoFuelCharge()
	{
	}

	public void Initialize(TradeShipVoyageEventModel currentEvent, NavigationController navigation)
	{ }

	protected override IEnumerator Flow()
	{
		yield return Play();
	}

	private IEnumerator Play()
	{
		TradeVoyageAutoFuelChargeWindow window = UIManager.Instance.PresentUI<TradeVoyageAutoFuelChargeWindow>();
		window.Initialize(Game.User.TradeShip.CaptainAvatar, () =>
		{ });

		bool finish = false;
		// WaitUntil polls this flag, so the sequence ends only after the window has disappeared.
		window.OnDisappeared = () => { finish = true; };

		yield return new WaitUntil(() => { return finish; });
	}
}
