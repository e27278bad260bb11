/*
 * Lets the user pick the app environment from a popup that lists every environment option, and
 * saves the choice persistently. It then shows the resulting API and asset base URLs, and restarts
 * the current scene when the window is closed.
 */
using System;
using UnityEngine;

public class TitleEnvSwitchWindow : WindowUI {
    [SerializeField]
    UILabel apiBaseUrl;
    [SerializeField]
    UILabel assetBaseUrl;
    [SerializeField]
    UIPopupList popupList;

    void Start() {
        popupList.Clear();
        foreach (var value in Enum.GetNames(typeof(AppEnvironment.Option))) {
            popupList.AddItem(value);
        }
        // Option names come from Enum.GetNames, so the current value's ToString matches one of the
        // entries.
        popupList.value = AppConfig.Environment.Current.ToString();
    }

    public void OnChange() {
        var value = popupList.value;
        // Choosing the default clears the stored override instead of saving the default as one.
        if (value == AppConfig.Environment.Default.ToString()) {
            AppConfig.Environment.ResetPresistentOverride();
        } else {
            var option = (AppEnvironment.Option)Enum.Parse(typeof(AppEnvironment.Option), value);
            AppConfig.Environment.PersistentOverride(option);
        }

        // The URL labels are filled only here, after the override has been applied.
        apiBaseUrl.text = "API URL: " + ApiConfig.BaseUrl;
        assetBaseUrl.text = "Asset URL: " + AssetConfig.BaseUrl;
    }

    public override void OnCloseButtonClicked() {
        base.OnCloseButtonClicked();
        SceneController.Current.Restart();
    }
}
