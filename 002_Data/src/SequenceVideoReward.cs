/*
 * Shows a rewarded video ad wrapped in a twirl-filter fade-out and fade-in, with the UI locked and
 * music suspended. Ad events arrive through the handlers subscribed in Initialize. OnComplete
 * marks success and reports it to the server, and OnCancel or OnClose ends the wait. The reward
 * flows through the onComplete callback only after the server call succeeds. A video that cannot
 * be shown or does not complete calls onFail and shows a message. OnDestroy unsubscribes and
 * clears the static InFlow flag.
 */
using System;
using System.Collections;
using UniPromise;
using UniRx;
using UnityEngine;

public class SequenceVideoReward : SequenceBase
{
    /// <summary>
    /// Set when the fade begins and cleared only in OnDestroy; a show that fails at the first check
    /// never sets it.
    /// </summary>
    public static bool InFlow { get; private set; }
    
    IVideoRewardAd videoRewardAd;
    Action onComplete;
    Action onFail;
    bool completed;
    bool showFinish;
    /// <summary>
    /// True from the ad's completion until the server confirms the reward; ShowVideo waits on it.
    /// </summary>
    bool completeTransaction;


    public void Initialize(IVideoRewardAd videoRewardAd, Action onComplete, Action onFail)
    {
        this.videoRewardAd = videoRewardAd;
        this.onComplete = onComplete;
        this.onFail = onFail;
        videoRewardAd.OnComplete += OnComplete;
        videoRewardAd.OnCancel += OnCancel;
        videoRewardAd.OnClose += OnClose;
    }
    
    
    protected override IEnumerator Flow()
    {
        // This first check shows the failure message without locking the UI or fading.
        if (!videoRewardAd.CanShow())
        {
            yield return FailShowVideo();
            yield break;
        }

        InFlow = true;
        SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Transparent);
        IngameCamera.ScreenEffect.enabled = SystemInfo.supportsImageEffects;

        yield return FadeoutWithImageEffect();

        // Availability is checked again after the fade; if the video can no longer be shown,
        // completed stays false and the failure path runs.
        if (videoRewardAd.CanShow())
        {
            yield return ShowVideo();
        }

        if (!completed)
        {
            yield return FailShowVideo();
        }

        yield return FadeinWithImageEffect();
        IngameCamera.ScreenEffect.enabled = false;

        SingletonBehaviour<UIManager>.Instance.Unlock();
    }
    
    
    IEnumerator FadeoutWithImageEffect()
    {
        IngameController.Instance.IngameUIRoot.IngamePanel.Close();
        
        bool finish = false;

        var filter = IngameCamera.ScreenEffect.Generate<TwirlFilter>();
        filter.Initialize(() => { finish = true; }, false);
        IngameCamera.ScreenEffect.ChangeFilter(filter);
        // Music is suspended over the filter's animation time, matching the fade.
        SingletonBehaviour<BgmManager>.Instance.Suspend(filter.AnimeSecond);

        while (!finish) { yield return null; }
    }
    
    
    IEnumerator FadeinWithImageEffect()
    {
        IngameController.Instance.IngameUIRoot.IngamePanel.Open();
        
        bool finish = false;

        var filter = IngameCamera.ScreenEffect.Generate<TwirlFilter>();
        filter.Initialize(() => { finish = true; }, true);
        IngameCamera.ScreenEffect.ChangeFilter(filter);
        SingletonBehaviour<BgmManager>.Instance.Resume(filter.AnimeSecond);

        while (!finish) { yield return null; }
    }
    
    
    IEnumerator ShowVideo()
    {
        videoRewardAd.Show();
        
        // The video must first close or be cancelled, and then any pending reward request must
        // finish, so onComplete runs before the fade-in.
        while (!showFinish) { yield return null; }
        while (completeTransaction) { yield return null; }
    }


    IEnumerator FailShowVideo()
    {
        // onFail runs before the message appears, not after it is dismissed.
        onFail();

        var confirm = ConfirmWindow.GenerateOK(Localization.Get("VideoRewardEvent.CanNotShow"));
        bool finish = false;
        confirm.onOK = _ => { finish = true; };

        while (!finish) { yield return null; }
    }
    
    
    void OnDestroy()
    {
        if (videoRewardAd != null)
        {
            videoRewardAd.OnComplete -= OnComplete;
            videoRewardAd.OnCancel -= OnCancel;
            videoRewardAd.OnClose -= OnClose;
        }

        InFlow = false;
    }
    
    
    void OnComplete()
    {
        completed = true;
        completeTransaction = true;
        
        // completed is set before the server call, so a failing request still skips FailShowVideo.
        // completeTransaction then stays true, and ShowVideo keeps waiting.
        Game.User.VideoReward.Complete()
            .Done(_ =>
            {
                onComplete();
                completeTransaction = false;
            })
            .AddTo(this);
    }
    
    
    void OnCancel()
    {
        // Cancel and close both only end the show wait; whether it succeeded depends on completed.
        showFinish = true;
    }
    
    
    void OnClose()
    {
        showFinish = true;
    }
}
