/*
 * Hosts NurseryPraiseView as its root UI, keeps the latest praisable value the view reports and
 * passes it on. Close saves that value to the server first and closes only after the save
 * succeeds.
 */
using System;
using UniRx;
using UnityEngine;

public class NurseryPraiseWindow : WindowUI
{
	public Action<bool> onSwitchPraisable;

	bool praisable;


	public void Initialize()
	{
		praisable = Game.User.subStatus.Praisable;

		var view = SingletonBehaviour<UIManager>.Instance.GenerateUI<NurseryPraiseView>();
		view.Initialize();
		view.onSwitchPraisable = OnSwitchPraisable;
		SetRootUI(view);
	}

	void OnSwitchPraisable(bool praisable)
	{
		this.praisable = praisable;

		if (onSwitchPraisable != null) {
			onSwitchPraisable(praisable);
		}
	}

	public override void Close(bool animation = true)
	{
		Game.User.subStatus.PraisableUpdate(praisable)
			.WithLock(UIManager.LockType.Transparent)
			.Done(_ => base.Close(animation))
			.AddTo(this);
	}
}
