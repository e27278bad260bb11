/*
 * Derives three reactive flags from the in-game scene state and the root navigation stack. They
 * track whether a trade window is open, whether it is the top UI, and whether the voyage city menu
 * is the top UI. The constructor subscribes to the scene state and to root push and pop events,
 * and each change re-evaluates the flags. Dispose releases these subscriptions.
 */
using System;
using UnityEngine;
using UniRx;
using Object = UnityEngine.Object;

public class TradeState : IDisposable {
	public IReadOnlyReactiveProperty<bool> IsTradeMode { get { return this.isTradeMode; } }
	public IReadOnlyReactiveProperty<bool> IsNormal { get { return this.isNormal; } }
	public IReadOnlyReactiveProperty<bool> IsCityMenuPopupable { get { return this.isCityMenuPopupable; } }

	private IngameController.SceneState.State ingameState;
	private TradeWindow window;

	private ReactiveProperty<bool> isTradeMode = new ReactiveProperty<bool>();
	private ReactiveProperty<bool> isNormal = new ReactiveProperty<bool>();
	private ReactiveProperty<bool> isCityMenuPopupable = new ReactiveProperty<bool>();

	private CompositeDisposable disposable = new CompositeDisposable();

	public TradeState () {
		IngameController.Instance.ReactiveState.Subscribe(state => {
			this.ingameState = state;
			this.UpdateState();
		}).AddTo(this.disposable);

		// The handler is removed only while UIManager still exists, so disposing during teardown
		// does not reach for a missing manager.
		Observable.FromEvent<BaseUI>(
			h => SingletonBehaviour<UIManager>.Instance.RootNavigationController.OnPushUI += h,
			h => {
				if (SingletonBehaviour<UIManager>.Exist) {
					SingletonBehaviour<UIManager>.Instance.RootNavigationController.OnPushUI -= h;
				}
			}).Subscribe(this.OnUIChange).AddTo(this.disposable);

		Observable.FromEvent<BaseUI>(
			h => SingletonBehaviour<UIManager>.Instance.RootNavigationController.OnPopUI += h,
			h => {
				if (SingletonBehaviour<UIManager>.Exist) {
					SingletonBehaviour<UIManager>.Instance.RootNavigationController.OnPopUI -= h;
				}
			}).Subscribe(this.OnUIChange).AddTo(this.disposable);
	}

	/// <summary>
	/// Each view flag is true only when three things hold together: a trade window is tracked, the
	/// scene state is UI, and the matching view is on top of the root stack.
	/// </summary>
	private void UpdateState() {
		if (this.window != null && this.ingameState == IngameController.SceneState.State.UI &&
			SingletonBehaviour<UIManager>.Instance.RootNavigationController.AllTopUI is TradeWindow) {
			this.isNormal.Value = true;
		}
		else {
			this.isNormal.Value = false;
		}

		if (this.window != null && this.ingameState == IngameController.SceneState.State.UI &&
			SingletonBehaviour<UIManager>.Instance.RootNavigationController.AllTopUI is TradeVoyageCityMenuView) {
			this.isCityMenuPopupable.Value = true;
		}
		else {
			this.isCityMenuPopupable.Value = false;
		}
	}

	private void OnUIChange(BaseUI ui) {
		// Trade window events toggle tracking. The first event stores the window, hooks its local
		// navigation and sets trade mode; the next event unhooks the window and clears it. This
		// relies on push and pop events alternating for the window.
		if (ui is TradeWindow) {
			if (this.window == null) {
				this.window = ui as TradeWindow;
				this.window.localNavigation.OnPushUI += this.OnTradeUIChange;
				this.window.localNavigation.OnPopUI += this.OnTradeUIChange;
				this.isTradeMode.Value = true;
			}
			else {
				this.window.localNavigation.OnPushUI -= this.OnTradeUIChange;
				this.window.localNavigation.OnPopUI -= this.OnTradeUIChange;
				this.window = null;
				this.isTradeMode.Value = false;
			}
		}

		// Re-evaluation waits until the end of the current frame, so the flags read the navigation
		// stack after the push or pop has been handled.
		Observable.Return(Time.frameCount)
			.DelayFrame(0, FrameCountType.EndOfFrame)
			.Subscribe(_ => this.UpdateState())
			.AddTo(this.disposable);
	}

	/// <summary>
	/// Pushes and pops inside the trade window's local navigation schedule the same deferred
	/// re-evaluation.
	/// </summary>
	private void OnTradeUIChange(BaseUI ui) {
		Observable.Return(Time.frameCount)
			.DelayFrame(0, FrameCountType.EndOfFrame)
			.Subscribe(_ => this.UpdateState())
			.AddTo(this.disposable);
	}

	public void Dispose() {
		this.disposable.Dispose();
	}
}
