/*
 * Title-screen settings panel. It opens the official news and contact pages after a confirmation,
 * and enables the model change button only once the app environment has been refreshed. It clears
 * the asset bundle, avatar icon, atlas and HTTP caches in sequence while the UI is locked. The URL
 * buttons are briefly made untappable by shrinking their colliders before the browser opens.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections;
using System.Collections.Generic;
using UniRx;

public class TitleSettingView : BaseUI {
    #region SerializeField
    /// <summary>
    /// Seconds the cache clear waits, with the UI locked, before clearing begins.
    /// </summary>
    [ReadOnly, SerializeField] const float clearWaitTime = 3.0f;

    [SerializeField] GameObject webSiteButton;
    [SerializeField] GameObject contactButton;
    [SerializeField] UIButton modelChangeButton;
    #endregion

    protected override void OnAppear() {
        base.OnAppear();
        // The button stays disabled until the environment update reports done; AddTo ties that
        // subscription to this view's lifetime.
        modelChangeButton.isEnabled = false;
        Game.UpdateAppEnvironment().Done(_ => {
            modelChangeButton.isEnabled = true;
        }).AddTo(this);
    }

    public void OnOfficialSiteButton() {
        var message = Localization.Get("Common.ComfirmWindow.OpenURL");
        var confirm = ConfirmWindow.GenerateOKCancel(message, null);
        confirm.onOK = (ConfirmWindow _) => {
            StartCoroutine(OpenURLRoutine(OfficialSite.WhatsNewURL, webSiteButton.GetComponent<BoxCollider>()));
        };
    }

    public void OnContactButton() {
        var message = Localization.Get("Common.ComfirmWindow.OpenURL");
        var confirm = ConfirmWindow.GenerateOKCancel(message, null);
        confirm.onOK = (ConfirmWindow _) => {
            StartCoroutine(OpenURLRoutine(OfficialSite.ContactURL, contactButton.GetComponent<BoxCollider>()));
        };
    }

    public void OnModelChangeButton()
    {
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<TitleCodeInputWindow>();
        window.Initialize();
    }

    public void OnCacheClearButton() {
        var confirm = AttentionConfirmWindow.GenerateOKCancel(
            Localization.Get("TitleSettingView.CacheClear.Message"),
            Localization.Get("TitleSettingView.CacheClear.AttentionMessage"));
        confirm.onOK = _ =>
        {
            StartCoroutine(CacheClear());
        };
    }

    IEnumerator OpenURLRoutine(string url, BoxCollider buttonCol) {
        Vector3 colliderSize = buttonCol.size;
        // A zero-size collider cannot be hit, so extra taps during the 0.6 s wait do nothing; the
        // size is restored before the URL opens.
        buttonCol.size = Vector3.zero;
        yield return new WaitForSeconds(0.6f);
        buttonCol.size = colliderSize;
        Application.OpenURL(url);
    }

    IEnumerator CacheClear() {
        // The lock covers the wait and every clear step, and is released only after all of them.
        SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Normal);

        yield return new WaitForSeconds(clearWaitTime);
        var done = false;
        // ClearCache reports through a Done callback, so the coroutine polls a flag once per frame
        // until that callback fires.
        SingletonBehaviour<AssetBundleLoader>.Instance.ClearCache().Done(_ => { done = true; });
        while (!done) yield return null;
        yield return SingletonBehaviour<AvatarIconManager>.Instance.CacheAllClear();
        yield return AtlasManager.Instance.ClearAllLocalCache();
        // The HTTP cache clear is started without waiting for it to finish.
        BestHTTP.Caching.HTTPCacheService.BeginClear();

        SingletonBehaviour<UIManager>.Instance.Unlock();
        ConfirmWindow.GenerateOK(Localization.Get("TitleSettingView.Confirm.Message"), null);
    }
}
