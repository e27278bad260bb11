/*
 * Hosts a BalloonHelpView as its root UI, creating and initializing it only on the first
 * Initialize call.
 */
using UnityEngine;

/// <summary>
/// 支援ウィンドウ
/// </summary>
public class BalloonHelpWindow : WindowUI
{
	BalloonHelpView view;

	public void Initialize ()
	{
		if (view == null) {
			view = SingletonBehaviour<UIManager>.Instance.GenerateUI<BalloonHelpView>("BalloonHelpView");
			view.Initialize ();
			SetRootUI (view);
		}
	}
}
