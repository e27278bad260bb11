/*
 * Hosts a wall-ads view created once in Start as the root UI. It initializes the view each time
 * the window appears and hides the web view of every wall-ads view in its navigation before it
 * disappears.
 */
using UnityEngine;

public class MailToWallAdsWindow : WindowUI
{
    WallAdsView wallAdsView;

    void Start()
    {
        if (wallAdsView == null)
        {
            wallAdsView = SingletonBehaviour<UIManager>.Instance.GenerateUI<WallAdsView>();
            SetRootUI(wallAdsView);
        }
    }

    protected override void OnAppear()
    {
        base.OnAppear();

        wallAdsView.Initialize();
    }

    protected override void WillDisappear()
    {
        base.WillDisappear();

        foreach(var ui in localNavigation.UIs)
        {
            var webView = ui as WallAdsView;
            if (webView == null) continue;

            webView.HideWebView();
        }
    }
}
