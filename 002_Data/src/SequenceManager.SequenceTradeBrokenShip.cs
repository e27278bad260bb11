/*
 * Shows the broken-ship window for the captain avatar and ends when it disappears. The first
 * callback opens the repair window for the stored event. The second retires the ship through the
 * presenter. Initialize must run before Flow, because both callbacks use its fields.
 */
using System.Collections;
using UnityEngine;

public class SequenceTradeBrokenShip : SequenceBase
{
	private TradeShipVoyageEventModel currentEvent;
	private TradeShipRetirePresenter retirePresenter;

	public SequenceTradeBrokenShip()
	{
	}

	public void Initialize(TradeShipVoyageEventModel currentEvent, TradeShipRetirePresenter retirePresenter)
	{
		this.currentEvent = currentEvent;
		this.retirePresenter = retirePresenter;
	}

	protected override IEnumerator Flow()
	{
		yield return Play();
	}

	private IEnumerator Play()
	{
		TradeVoyageBrokenShipWindow window = UIManager.Instance.PresentUI<TradeVoyageBrokenShipWindow>();
		window.Initialize(Game.User.TradeShip.CaptainAvatar, () =>
		{
			StartRepairFlow();
		},
		() =>
		{
			retirePresenter.RetireFromEvent(currentEvent);
		});

		bool finish = false;
		window.OnDisappeared = () => { finish = true; };

		yield return new WaitUntil(() => { return finish; });
	}

	/// <summary>
	/// The repair window is presented without waiting, so this sequence does not track it.
	/// </summary>
	private void StartRepairFlow()
	{
		TradeVoyageRepairWindow window = UIManager.Instance.PresentUI<TradeVoyageRepairWindow>();
		window.Initialize(Game.User.TradeShip, currentEvent);
	}
}
