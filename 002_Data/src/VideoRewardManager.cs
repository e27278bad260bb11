/*
 * Runs the video-reward cycle on the farm's fixed mushroom. A single MonoBehaviour, created by
 * Initialize, loads an ad through IVideoRewardAd, asks the user model to prepare a reward, grows
 * the mushroom, and after a confirmed tap starts the video sequence. Load results arrive through
 * the ad's OnLoad and OnFailToLoad events, which settle the one pending loadPromise. A 180-second
 * interval reloads the ad once it can no longer show, and a failed preparation retries after the
 * same delay. A completed but unreceived reward appears as a tappable icon; receiving it launches
 * a homing crystal or item icon and starts preparation again.
 */
using UniRx;
using UnityEngine;
using System;
using UniPromise;

/// <summary>
/// Implements IVideoRewardAd with empty members: nothing inside it raises any of the events,
/// GetMediaUserID returns null and CanShow returns false.
/// </summary>
public class DummyVideoRewardAd : IVideoRewardAd
{
    public Action OnLoad { get; set; }
    public Action OnFailToLoad { get; set; }
    public Action OnStart { get; set; }
    public Action OnComplete { get; set; }
    public Action OnCancel { get; set; }
    public Action OnClose { get; set; }

    public void SetMediaUserID(string mediaUserID)
    {
        
    }
    public string GetMediaUserID()
    {
		return null;
    }
    public void Init(string media, int spot)
    {
    }
    public void Pause()
    {
    }
    public void Resume()
    {
    }
    public void Load()
    {
    }
    public void Show()
    {
    }
    public bool CanShow()
    {
        return false;
    }
}

public class VideoRewardManager : MonoBehaviour
{
    /// <summary>
    /// Serves both as the refresh check period and as the retry delay after a failed preparation.
    /// </summary>
    private const int RefreshSeconds = 180;

    /// <summary>
    /// Set only by Initialize, so later Initialize calls do nothing while the instance exists.
    /// </summary>
    private static VideoRewardManager instance;
    private IVideoRewardAd videoRewardAd;
    private FacilityProduct rewardIcon;
    private VideoRewardMushroom videoRewardMushroom;
    private CompositeDisposable refreshDisposable;
    /// <summary>
    /// The single load in flight, or null once OnLoad or OnFailToLoad has settled it.
    /// </summary>
    private Deferred<Unit> loadPromise;

    /// <summary>
    /// Creates a GameObject named after the type's full name and adds the component to it; Awake
    /// then runs on that component.
    /// </summary>
    public static void Initialize()
    {
        if (instance == null)
        {
            instance = new GameObject(typeof(VideoRewardManager).FullName).AddComponent<VideoRewardManager>();
        }
    }

    /// <summary>
    /// Awake runs before OnEnable, so videoRewardAd is already assigned when OnEnable attaches the
    /// load handlers.
    /// </summary>
    private void Awake()
    {
        videoRewardAd = new DummyVideoRewardAd();
        videoRewardAd.Init(NativeConfig.AdStir.MediaId, NativeConfig.AdStir.SpotId);

        videoRewardMushroom = FarmRoot.FixedObjects.Mushroom;
        videoRewardMushroom.Setup(OnTapMushroom);

        var videoReward = Game.User.VideoReward;
        // A reward that was watched to the end but never collected is shown straight away as an
        // icon, instead of growing a new mushroom.
        if (videoReward != null && videoReward.IsCompleted && !videoReward.IsReceived)
        {
            PutReward();
        }
        else
        {
            PrepareMushroom();
        }
    }

    /// <summary>
    /// 取得できる動画がないキノコ(カケラ以外)の購読を開始する
    /// </summary>
    private void PrepareMushroom()
    {
        // The mushroom is hidden first, so it stays hidden on both early returns below.
        videoRewardMushroom.Hide();

        // Deactivating the object fires OnDisable, which detaches the load handlers, and no
        // mushroom is prepared after that.
        if (!Game.Env.VideoAdEnabled)
        {
            gameObject.SetActive(false);
            return;
        }

        // The same stop applies when the user's current video reward is the last one of the day.
        if (Game.User.VideoReward != null && Game.User.VideoReward.IsLastOfDay)
        {
            gameObject.SetActive(false);
            return;
        }

        // Load the ad, then prepare the user's reward; on success grow the mushroom with it and
        // start the refresh check, and if either step fails, retry after RefreshSeconds.
        Load()
            .Then(_ => Game.User.PrepareVideoReward().AddTo(this))
            .Done(videoReward =>
            {
                videoRewardMushroom.Grow(videoReward);
            })
            .Done(_ => RefreshVideoInterval())
            .Fail(_ => WaitForNextVideo())
            .AddTo(this);
    }

    /// <summary>
    /// Removes the current mushroom, then runs the full preparation again.
    /// </summary>
    private void ReloadMushroom()
    {
        videoRewardMushroom.Recede();
        PrepareMushroom();
    }

    /// <summary>
    /// Reloads the ad while the mushroom stays up; on success the refresh check restarts, and on
    /// failure the mushroom is replaced through ReloadMushroom.
    /// </summary>
    private void RefreshVideo()
    {
        Load()
            .Done(_ => RefreshVideoInterval())
            .Fail(_ => ReloadMushroom())
            .AddTo(refreshDisposable)
            .AddTo(this);
    }
    
    /// <summary>
    /// リフレッシュ動画化を判定するルーチンを開始する
    /// </summary>
    private void RefreshVideoInterval()
    {
        // Holds the refresh subscriptions so that ShowVideo can stop them before playback.
        refreshDisposable = new CompositeDisposable();

        // Checks every 180 seconds and fires once, on the first tick where the ad cannot show; for
        // example, if CanShow is true at 180 s and 360 s but false at 540 s, RefreshVideo runs at
        // 540 s.
        Observable.Interval(TimeSpan.FromSeconds(RefreshSeconds))
            .Where(_ => !videoRewardAd.CanShow())
            .First()
            .Subscribe(_ => RefreshVideo())
            .AddTo(refreshDisposable)
            .AddTo(this);
    }

    /// <summary>
    /// 動画がなくなったキノコ(カケラ以外)の時間差復活
    /// </summary>
    private void WaitForNextVideo()
    {
        // One-shot timer: after 180 seconds, preparation is tried again; AddTo ties it to this
        // component's lifetime.
        Observable.Timer(TimeSpan.FromSeconds(RefreshSeconds))
        .Subscribe(_ =>
        {
            PrepareMushroom();
        })
        .AddTo(this);
    }

    /// <summary>
    /// Asks for confirmation; the video is shown only if the window closes with OK.
    /// </summary>
    private void OnTapMushroom()
    {
        var confirm = VideoRewardConfirmWindow.GenerateYesNo(
                Localization.Get("VideoRewardConfirmWindow.Message.Text"),
                Localization.Get("VideoRewardConfirmWindow.OK.Text"),
                Localization.Get("VideoRewardConfirmWindow.Cancel.Text"));
        confirm.OnDisappeared = () =>
        {
            if (confirm.IsOK)
            {
                ShowVideo();
            }
        };
    }

    private void ShowVideo()
    {
        // Stops the periodic refresh so that no reload starts while the video sequence runs.
        refreshDisposable.Dispose();

        var sequence = SingletonBehaviour<SequenceManager>.Instance
            .Generate<SequenceVideoReward>(false, false);
        // PutReward and ReloadMushroom are handed to the sequence as its callbacks, together with
        // the ad.
        sequence.Initialize(videoRewardAd, PutReward, ReloadMushroom);

        SingletonBehaviour<SequenceManager>.Instance.StartSequence(null);
    }

    private void PutReward()
    {
        videoRewardMushroom.Hide();
        // The reward icon is created under the mushroom's transform, so it appears where the
        // mushroom was.
        rewardIcon = FacilityProduct.InstantiateTo(FarmRoot.FixedObjects.Mushroom.transform);

        var videoReward = Game.User.VideoReward;
        if (videoReward.IsItemReward)
        {
            rewardIcon.Initialize(videoReward.MstItem, OnTapReward);
        }
        else if (videoReward.IsCrystalReward)
        {
            rewardIcon.InitializeAsCrystal(OnTapReward);
        }
        else
        {
            // A reward that is neither an item nor a crystal has no icon, so it is rejected with
            // an exception.
            throw new Exception("VideoReward Type is Invalid");
        }
    }

    /// <summary>
    /// After the reward is received, a new mushroom cycle starts.
    /// </summary>
    private void OnTapReward(FacilityProduct product)
    {
        ReceiveReward().Done(_ =>
        {
            PrepareMushroom();
        });
    }

    private Promise<Unit> ReceiveReward()
    {
        // The icon is destroyed before the request, so it cannot be tapped twice while the receive
        // is pending.
        Destroy(rewardIcon.gameObject);

        SingletonBehaviour<SoundManager>.Instance.PlaySound("se_common_item_get", 0);

        // Receive runs under a transparent UI lock, and the result is turned into a Unit promise
        // that is tied to this component.
        return Game.User
            .VideoReward.Receive().WithLock(UIManager.LockType.Transparent)
            .Done(videoReward =>
            {
                // The homing icon starts from the mushroom's screen position, converted from its
                // world transform.
                var screenPos = IconLauncher.Instance.WorldToUIPoint(videoRewardMushroom.transform);

                if (videoReward.IsCrystalReward)
                {
                    IngameController.Instance.ObtainCrystalWithHomingIcon(videoReward.CrystalAmount, screenPos);
                }
                else if (videoReward.IsItemReward)
                {
                    IngameController.Instance.ObtainItemWithHomingIcon(videoReward.MstItem, videoReward.ItemAmount, screenPos);
                }
                else
                {
                    throw new Exception("VideoReward Type is Invalid");
                }
            })
            .AsUnit()
            .AddTo(this);
    }

    /// <summary>
    /// IVideoRewardAdから非同期LoadのLoad完了状態を受け取るPromiseを生成する
    /// </summary>
    private Promise<Unit> Load()
    {
        // Disposing any earlier deferred and replacing the field means OnLoad and OnFailToLoad can
        // settle only the latest load.
        if (loadPromise != null)
        {
            loadPromise.Dispose();
        }
        
        loadPromise = new Deferred<Unit>();
        videoRewardAd.Load();

        return loadPromise;
    }

    /// <summary>
    /// The handlers are attached while enabled and detached in OnDisable, so a disabled manager
    /// ignores ad events.
    /// </summary>
    private void OnEnable()
    {
        videoRewardAd.OnLoad += OnLoad;
        videoRewardAd.OnFailToLoad += OnFailToLoad;
    }

    private void OnDisable()
    {
        videoRewardAd.OnLoad -= OnLoad;
        videoRewardAd.OnFailToLoad -= OnFailToLoad;
    }

    /// <summary>
    /// With no pending load the event is ignored; the field is cleared before resolving, so a Load
    /// started from a Done callback gets its own deferred and does not dispose the one being
    /// resolved.
    /// </summary>
    private void OnLoad()
    {
        if (loadPromise == null)
        {
            return;
        }
        var promise = loadPromise;
        loadPromise = null;
        promise.Resolve(Unit.Default);
    }

    /// <summary>
    /// Same order as OnLoad, but the pending load is rejected, which sends PrepareMushroom to
    /// WaitForNextVideo and RefreshVideo to ReloadMushroom.
    /// </summary>
    private void OnFailToLoad()
    {
        if (loadPromise == null)
        {
            return;
        }
        var promise = loadPromise;
        loadPromise = null;
        promise.Reject(new Exception("VideoReward FailToLoad"));
    }

    /// <summary>
    /// status is true when the app is paused and false when it resumes, and the ad is paused or
    /// resumed to match.
    /// </summary>
    private void OnApplicationPause(bool status)
    {
        if (status)
        {
            videoRewardAd.Pause();
        }
        else
        {
            videoRewardAd.Resume();
        }
    }
}

/// <summary>
/// Ad contract used by the manager: OnLoad and OnFailToLoad report the result of Load, and CanShow
/// tells whether a loaded video is ready.
/// </summary>
public interface IVideoRewardAd
{
    System.Action OnLoad { get; set; }
    System.Action OnFailToLoad { get; set; }
    System.Action OnStart { get; set; }
    System.Action OnComplete { get; set; }
    System.Action OnCancel { get; set; }
    System.Action OnClose { get; set; }

    void SetMediaUserID(string mediaUserID);
    string GetMediaUserID();
    void Init(string media, int spot);
    void Pause();
    void Resume();
    void Load();
    void Show();
    bool CanShow();
}
