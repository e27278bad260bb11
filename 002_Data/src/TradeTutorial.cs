/*
 * Runs the first-time trade tutorial as an ordered chain of steps while trade mode is on. Each
 * time trade mode turns on, the first incomplete step starts, and its completion starts the next
 * one. Leaving trade mode disposes the running steps one frame later and clears the shared forced
 * tab. Nothing is set up once the user's tutorial is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class TradeTutorial : IDisposable {
	private List<TradeTutorialSequence> sequences;
	private CompositeDisposable sequencesDisposer;
	private CompositeDisposable stateSubscribeDisposer;

	/// <summary>
	/// Shared by all instances; it is cleared on leaving trade mode and on Dispose.
	/// </summary>
	public static TradeShipView.Tab? ForceSelectedTab = null;

	public TradeTutorial() {
		this.sequences = new List<TradeTutorialSequence>();

		this.sequencesDisposer = new CompositeDisposable();
		this.stateSubscribeDisposer = new CompositeDisposable();

		// 初回チュートリアルが終わっている場合は、動かさない
		if (!Game.User.TradeShip.Tutorial.IsDone) {
			this.sequences.Add(new TradeTutorialRepairShip());
			this.sequences.Add(new TradeTutorialRepairComplete());
			this.sequences.Add(new TradeTutorialDecideDestination());
			this.sequences.Add(new TradeTutorialAvatarContainer());
			this.sequences.Add(new TradeTutorialProductContainer());
			this.sequences.Add(new TradeTutorialChargeFuel());
			this.sequences.Add(new TradeTutorialVoyageToCity());
			this.sequences.Add(new TradeTutorialCompleteVoyage());
			this.sequences.Add(new TradeTutorialReceiveReward());
			this.sequences.Add(new TradeTutorialReturnMyCity());
			this.sequences.Add(new TradeTutorialCompleteReturn());
			this.sequences.Add(new TradeTutorialNewOceanRoute());

			TradeManager.State.IsTradeMode
				.Where(m => m)
				.Subscribe(_ => this.Next())
				.AddTo(this.stateSubscribeDisposer);

			TradeManager.State.IsTradeMode
				.Where(m => !m)
				.DelayFrame(1)
				.Subscribe(_ => {
					this.sequencesDisposer.Clear();
					ForceSelectedTab = null;
				})
				.AddTo(this.stateSubscribeDisposer);
		}
	}

	private void Next() {
		if (!TradeManager.State.IsTradeMode.Value) {
			return;
		}

		// List order decides which step runs, because Find returns the first incomplete one.
		var sequence = this.sequences.Find(s => !s.IsCompleted);

		if (sequence == null) {
			Debug.Log("Trade Tutorial Done");
			// Listening stops only when every step is complete and the user's tutorial flag is
			// set; otherwise a later entry into trade mode checks again.
			if (Game.User.TradeShip.Tutorial.IsDone) {
				this.stateSubscribeDisposer.Dispose();
			}
			return;
		}

		Debug.Log("Next is " + sequence);
		sequence.Begin(this.sequencesDisposer).Done(_ => {
			Next();
		});
	}

	public void Dispose() {
		ForceSelectedTab = null;

		this.sequencesDisposer.Dispose();
		this.stateSubscribeDisposer.Dispose();
	}
}
