/*
 * Shows the empty-fuel window for the captain avatar and ends when it disappears. The first
 * callback opens the trade ship view for the stored event. The second retires the ship through the
 * presenter. Initialize must first supply the event, the presenter and the navigation.
 */
using System.Collections;
using UnityEngine;

public class SequenceTradeOutOfFuel : SequenceBase
{
	private TradeShipVoyageEventModel currentEvent;
	private TradeShipRetirePresenter retirePresenter;
	private NavigationController navigation;

	public SequenceTradeOutOfFuel()
	{
	}

	public void Initialize(TradeShipVoyageEventModel currentEvent, TradeShipRetirePresenter retirePresenter, NavigationController navigation)
	{
		this.currentEvent = currentEvent;
		this.retirePresenter = retirePresenter;
		this.navigation = navigation;
	}

	protected override IEnumerator Flow()
	{
		yield return Play();
	}

	private IEnumerator Play()
	{
		TradeVoyageFuelEmptyWindow window = UIManager.Instance.PresentUI<TradeVoyageFuelEmptyWindow>();
		window.Initialize(Game.User.TradeShip.CaptainAvatar, () =>
		{
			ShowTradeShipViewWithEvent();
		},
		() =>
		{
			retirePresenter.RetireFromEvent(currentEvent);
		});

		bool finish = false;
		window.OnDisappeared = () => { finish = true; };

		yield return new WaitUntil(() => { return finish; });
	}

	private void ShowTradeShipViewWithEvent()
	{
		TradeShipView view = UIManager.Instance.GenerateUI<TradeShipView>();
		// The view is added under the navigation's base UI and pushed before InitializeWithEvent
		// fills it for the event.
		navigation.BaseUI.AddChild(view, true);
		navigation.PushUI(view, true);

		view.InitializeWithEvent(currentEvent);
	}
}
