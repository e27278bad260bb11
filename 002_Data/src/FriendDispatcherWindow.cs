/*
 * Window that creates the friend dispatcher view once and starts its loading. It then stores the
 * completion callback, which is read only when a later selection completes.
 */
using System;
using UnityEngine;

public class FriendDispatcherWindow : WindowUI
{
	private FriendDispatcherView view;

	public void Initialize(System.Action onComplete = null)
	{
		if (view == null)
		{
			view = SingletonBehaviour<UIManager>.Instance.GenerateUI<FriendDispatcherView>();
			view.Initialize();
			view.onComplete = onComplete;

			SetRootUI(view);
		}
	}
}
