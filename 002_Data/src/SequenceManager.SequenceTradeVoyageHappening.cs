/*
 * Plays the encounter effect for a voyage happening, but only while the stored event is still the
 * current one. It stops the trade BGM, plays the encounter sound, shows the window, and switches
 * the BGM into and out of happening mode.
 */
using System.Collections;
using UniRx;
using UnityEngine;

public class SequenceTradeVoyageHappening : SequenceBase
{
	private TradeShipVoyageEventModel currentEvent;

	public SequenceTradeVoyageHappening()
	{
	}

	public void Initialize(TradeShipVoyageEventModel currentEvent)
	{
		this.currentEvent = currentEvent;
	}

	protected override IEnumerator Flow()
	{
		if(currentEvent == Game.User.TradeShip.Voyage.CurrentEvent)
		{
			yield return Play();
		}
	}

	private IEnumerator Play()
	{
		TradeManager.BGM.Stop();
		SoundManager.Instance.PlaySound("se_trade_happening_encount", 99);
		TradeVoyageHappeningWindow window = UIManager.Instance.PresentUI<TradeVoyageHappeningWindow>();
		window.Initialize();

		bool finish = false;
		// Happening BGM starts 1.2 seconds later. AddTo ties the subscription to this component's
		// lifetime.
		var observer = global::UniRx.Observable.ReturnUnit().Delay(System.TimeSpan.FromSeconds(1.2)).Subscribe((_) => { TradeManager.BGM.EnterHappning(); }).AddTo(this);
		// Disposing here cancels the delayed switch if it has not fired yet, before the BGM leaves
		// happening mode.
		window.OnDisappearing = () => { observer.Dispose(); TradeManager.BGM.ExitHappning(); };
		window.OnDisappeared = () => { finish = true; };

		yield return new WaitUntil(() => { return finish; });
	}
}
