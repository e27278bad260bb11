/*
 * Creates the settings view from the TitleSettingView resource on the first Start and makes it the
 * window's root UI.
 */
using UnityEngine;

public class TitleSettingWindow : WindowUI {
    TitleSettingView view;

    void Start() {
        if (view == null) {
            view = SingletonBehaviour<UIManager>.Instance.GenerateUI<TitleSettingView>("TitleSettingView");
            SetRootUI(view);
        }
    }
}
