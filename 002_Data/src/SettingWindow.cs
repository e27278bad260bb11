/*
 * Window whose Start creates a SettingView once and sets it as the root UI.
 */
using UnityEngine;

public class SettingWindow : WindowUI {
	SettingView listView;

	private void Start() {
		// The null check keeps a second Start-time build from replacing an existing view.
		if (this.listView == null) {
			this.listView = SingletonBehaviour<UIManager>.Instance.GenerateUI<SettingView>("SettingView");

            SetRootUI(this.listView);
		}
	}
}
