/*
 * Shows the happening window and ends when it disappears.
 */
using System.Collections;
using UnityEngine;

public class SequenceTradeVoyageFairWind : SequenceBase
{
	private TradeShipVoyageEventModel currentEvent;

	public SequenceTradeVoyageFairWind()
	{
	}

	public void Initialize(TradeShipVoyageEventModel currentEvent)
	{
		this.currentEvent = currentEvent;
	}

	protected override IEnumerator Flow()
	{
		// If the voyage's current event is no longer the one passed to Initialize, nothing is
		// shown and the sequence finishes at once.
		if(currentEvent == Game.User.TradeShip.Voyage.CurrentEvent)
		{
			yield return Play();
		}
	}

	private IEnumerator Play()
	{
		TradeVoyageHappeningWindow window = UIManager.Instance.PresentUI<TradeVoyageHappeningWindow>();
		window.Initialize();

		bool finish = false;
		window.OnDisappeared = () => { finish = true; };

		yield return new WaitUntil(() => { return finish; });
	}
}
