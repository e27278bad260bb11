/*
 * Search screen for location matching. Open creates and connects a socket and reacts to
 * disconnects and errors by closing all UI and showing an OK message. Each time the view appears,
 * the sender and receiver buttons are enabled from the marriageable avatars in the current home,
 * and the content stays hidden until the socket reports connected. Either button creates a
 * matching model, starts it, waits the seconds the server returns, then searches: candidates push
 * LocationMatchingSelectView, while none cancels the matching and shows cancelMatching. OnDestroy
 * disposes the model, disconnects and stops any pending timer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniPromise;

/// <summary>
/// ロケーションマッチングの作成結果
/// </summary>
public class LocationMatchingCreateResult
{
    /// <summary>
    /// ID
    /// </summary>
    public int locationMatchingId;

    /// <summary>
    /// 待ち秒
    /// </summary>
    public int waitSeconds;
}

public class LocationSearchMatchingView : BaseUI
{
	private const float CancelMatchingTime = 5f;

    [SerializeField]
    private UIButton senderButton;
    [SerializeField]
    private UIButton receiverButton;
    [SerializeField]
    private UIButton historyButton;
	[SerializeField]
	private UIButton helpButton;
    [SerializeField]
    private GameObject contents;
    [SerializeField]
    private GameObject cancelMatching;
    [SerializeField]
    private GameObject loading;
    [SerializeField]
    private GameObject loadingIconPosition;
    [SerializeField]
    private GameObject stages;

    /// <summary>
    /// Cleared by GetAndReset each time the view appears and set when a search reply arrives.
    /// </summary>
    private AutoResetting<bool> matchFound = new AutoResetting<bool>(false);

    /// <summary>
    /// Created in Open; disconnected on socket error or in OnDestroy.
    /// </summary>
    private ZaldeTia.SailsIO sails;
    /// <summary>
    /// Replaced on each sender or receiver press and passed on to the select view, which chooses or
    /// cancels through it.
    /// </summary>
    private LocationMatchingUserSelectModel matching;

    private AvatarCollection candidates;
    private bool isCapacityOver;

    private WindowUI baseWindow;
    /// <summary>
    /// Pending wait-then-search timer; disposed on Suspend and OnDestroy so no search runs after
    /// leaving.
    /// </summary>
    private IDisposable waitMatchingObserver;

    public override void Open(bool animation)
    {
        // The socket is created before base.Open runs, since WaitSetupRoutine reads
        // sails.IsConnected.
        sails = NetworkManager.CreateSailsInstance(Game.User);
        sails.Connect();
        sails.DisconnectedAsPromise()
            .Done(_ =>
            {
                // ホーム以外の全てのウィンドウを閉じて...
                SingletonBehaviour<UIManager>.Instance.CloseAllUI();

                // 「システムメッセージがきたぞ」
                var confirmWindow = ConfirmWindow.GenerateOK(Localization.Get("Common.Socket.Disconnected"));
                confirmWindow.OnDisappearing = () =>
                {
                    // ホームを閉じて...
                    SingletonBehaviour<UIManager>.Instance.CloseAllUI();
                    // → 自動で館ビューにもどる
                };
            })
            .AddTo(this);

        sails
            .ErrorAsObservable()
            .Subscribe(e =>
            {
                // ホーム以外の全てのウィンドウを閉じて...
                SingletonBehaviour<UIManager>.Instance.CloseAllUI();

                // 「システムメッセージがきたぞ」
                var confirmWindow = ConfirmWindow.GenerateOK(Localization.Get("Common.Socket.Disconnected"));
                confirmWindow.OnDisappearing = () =>
                {
                    // ホームを閉じて...
                    SingletonBehaviour<UIManager>.Instance.CloseAllUI();
                    // → 自動で館ビューにもどる
                };
                // After showing the message, the socket is dropped so it stops reporting errors.
                sails.Disconnect();
            })
            .AddTo(this);

        // Closing the surrounding window asks for confirmation while this view is open; Close
        // turns that off again.
        baseWindow = navigation.BaseUI as WindowUI;
        baseWindow.ConfirmClose = true;
        baseWindow.ConfirmMessage = Localization.Get("LocationMatching.Close.Confirm.Message");

        base.Open(animation);
    }

    public override void Close(bool animation)
    {
        baseWindow.ConfirmClose = false;

        base.Close(animation);
    }

    protected override void WillAppear()
    {
        loading.SetActive(false);
        contents.SetActive(false);

        // 今いるホームから婚姻可能なアバターを検索する
        var workers = SingletonBehaviour<AvatarManager>.Instance.Workers;
        // Candidates are the home's workers that can marry given the user's proposals, minus
        // voyaging avatars.
        candidates = workers.CollectMarriageable(Game.User.Proposals);
        candidates.RemoveAll(a => a.IsVoyaging); // 航海中のアバターはプロポーズできない
        // A home over capacity blocks only the receiver role.
        isCapacityOver = SingletonBehaviour<AvatarManager>.Instance.IsCapacityOver;

        senderButton.isEnabled = CanMarry(candidates, true);
        // Both button states come from CanMarry; the receiver button also needs the home to have
        // room.
        receiverButton.isEnabled = CanMarry(candidates, false) && !isCapacityOver;

        cancelMatching.SetActive(false);
        loadingIconPosition.SetActive(false);
        stages.SetActive(true);

        // Clears any earlier result flag each time the view appears.
        matchFound.GetAndReset();
    }

    protected override void OnAppear()
    {
        base.OnAppear();

        // Warnings appear at once, before the socket is ready.
        ValidateProposability();

        // ソケットの接続が終わり次第コンテンツを表示する
        loading.SetActive(true);
        contents.SetActive(false);
        // Content stays hidden behind the loading object until the socket reports connected.
        SetupSocketService(() =>
        {
            contents.SetActive(true);
            loading.SetActive(false);
        });
    }

    public override void Suspend(bool animation)
    {
        // Stops a pending search timer when another view is pushed over this one.
        if (waitMatchingObserver != null) waitMatchingObserver.Dispose();

        base.Suspend(animation);
    }

    private void SetupSocketService(Action onSuccess)
    {
        StartCoroutine(WaitSetupRoutine(onSuccess));
    }

    /// <summary>
    /// Checks the connection once per frame and calls onSuccess only after it is up.
    /// </summary>
    private IEnumerator WaitSetupRoutine(Action onSuccess)
    {
        while (!sails.IsConnected) yield return null;

        onSuccess();
    }

    private void ValidateProposability()
    {
        List<string> messages = new List<string>();

        if (!CanMarry(candidates, true))
        {
            // If the sender role fails, the message depends on the receiver role: both failing
            // gives the "both" text, otherwise the "sender" text.
            messages.Add(!CanMarry(candidates, false) ? Localization.Get("LocationSearchMatchingView.BothCantMarry") : Localization.Get("LocationSearchMatchingView.SenderCantMarry"));
        }

        if (isCapacityOver)
        {
            messages.Add(Localization.Get("LocationSearchMatchingView.MyHouseCapacityOver"));
        }

        // Builds the summary line followed by one bulleted line per reason, in a single butler
        // popup.
        if (!messages.IsEmpty())
        {
            var message = Localization.Get("LocationSearchMatchingView.Summary");
            for (var i = 0; i < messages.Count; i++)
            {
               message += string.Format("\n・{0}", messages[i]);
            }
            ButlerMessagePopup.Generate(message);
        }
    }

    private bool CanMarry(AvatarCollection candidates, bool isSender)
    {
        // An empty list fails both roles; for example, a single candidate that IsHead fails as
        // sender but passes as receiver.
        if (candidates.Count <= 0) return false;
        // NOTE: 「相手募集」があるときはアバターが‘１匹だけ’かつ、そのアバターがパパだめ
        if (isSender && candidates.Count <= 1 && candidates[0].IsHead) return false;
        return true;
    }

    private Promise<LocationMatchingCreateResult> StartMatching(DateTime dateTime)
    {
        // The room-closed subscription is made before Start, so a closure during start-up is still
        // handled.
        matching.RoomClosedAsObservable()
            .Subscribe(_ => OnRoomClosed())
            .AddTo(this);

        // The returned promise yields the matching id and how many seconds to wait before
        // searching.
        return matching.Start(dateTime).AddTo(this);
    }

    private void OnRoomClosed()
    {
        // ホーム以外の全てのウィンドウを閉じて...
        SingletonBehaviour<UIManager>.Instance.CloseAllUI();

        // 「相手の方がゴメンネしたぞ」
        var confirmWindow = ConfirmWindow.GenerateOK(Localization.Get("LocationMatching.Socket.ClosedByThem"));
        confirmWindow.OnDisappearing = () =>
        {
            // ホームを閉じて...
            SingletonBehaviour<UIManager>.Instance.CloseAllUI();
            // → 自動で館ビューにもどる
        };
    }

    /// <summary>
    /// The local variable shadows the inherited navigation; this.navigation is the current
    /// navigation stack.
    /// </summary>
    private void OpenMatchingSelectView(List<LocationMatchingUserModel> matchers)
    {
        var navigation = SingletonBehaviour<UIManager>.Instance.GenerateUI<LocationMatchingSelectView>();
        this.navigation.BaseUI.AddChild(navigation, true);
        this.navigation.PushUI(navigation, true);
        navigation.Initialize(matching, matchers);
    }

    void OnDestroy()
    {
        if (matching != null) matching.Dispose(); // マッチング中に抜けた場合はキャンセル扱いにする
        if (sails != null) sails.Disconnect();
        if (waitMatchingObserver != null) waitMatchingObserver.Dispose();
    }

    public void OnHelpButton()
    {
        var message = Localization.Get("LocationSearchMatchingView.Confirm.Message");
        var okButtonLabel = Localization.Get("LocationSearchMatchingView.Confirm.OK");
        var cancelButtonLabel = Localization.Get("LocationSearchMatchingView.Confirm.Cancel");
        var window = ConfirmWindow.Generate(message, okButtonLabel, cancelButtonLabel);
        // Only OK opens the help page; cancel just closes the dialog.
        window.onOK = _ =>
        {
            Application.OpenURL(OfficialSite.HelpLocationProposeURL);
        };
    }

    public void OnHistoryButton()
    {
        // Opens the history modal; Initialize must follow so it loads page 1.
        var modal = SingletonBehaviour<UIManager>.Instance.PresentUI<LocationMatchingHistoryWindow>();
        modal.Initialize();
    }

    public void OnSenderButton()
    {
        // The press time is passed to Start.
        var dateTime = DateTime.Now;

		// All four buttons stay disabled until the search reply arrives.
		senderButton.isEnabled = false;
		receiverButton.isEnabled = false;
		historyButton.isEnabled = false;
		helpButton.isEnabled = false;

        stages.SetActive(false);
        cancelMatching.SetActive(false);
        loadingIconPosition.SetActive(true);

        // ローディングアイコン生成
        var loadingIcon = LoadingIcon.InstantiateTo(loadingIconPosition, false, LoadingIcon.Type.Default);

        // The sender model is created before StartMatching, which subscribes to it.
        matching = new LocationMatchingUserSelectAsSenderModel(Game.User, sails);

        StartMatching(dateTime)
            .Done(result =>
            {
                // Waits the server's delay before searching, e.g. waitSeconds 10 searches 10
                // seconds after the start reply.
                waitMatchingObserver = Observable
                    .Timer(TimeSpan.FromSeconds(result.waitSeconds))
                    .Subscribe(_ =>
                    {
                        Api.LocationMatchingApi.Search(result.locationMatchingId)
							.Done(matchers =>
							{
                                // The icon reference is checked in case it was already removed.
                                if (loadingIcon != null) loadingIcon.Destroy();

                                matchFound.Set(true);

                                // No candidates shows cancelMatching and cancels the room;
                                // otherwise the choice moves to the select view.
                                if (matchers.IsEmpty())
                                {
                                    cancelMatching.SetActive(true);

                                    matching.Cancel();
                                }
                                else
                                {
                                    OpenMatchingSelectView(matchers);
                                }

				                // Buttons are re-enabled with the same rules as WillAppear.
				                senderButton.isEnabled = CanMarry(candidates, true);
				                receiverButton.isEnabled = CanMarry(candidates, false) && !isCapacityOver;
				                historyButton.isEnabled = true;
				                helpButton.isEnabled = true;
			                });
                    })
                    .AddTo(this);
            })
            .AddTo(this);
    }

    /// <summary>
    /// Same flow as OnSenderButton, but with a receiver matching model.
    /// </summary>
    public void OnReceiverButton()
    {
        var dateTime = DateTime.Now;

		senderButton.isEnabled = false;
		receiverButton.isEnabled = false;
		historyButton.isEnabled = false;
		helpButton.isEnabled = false;

        stages.SetActive(false);
        cancelMatching.SetActive(false);
        loadingIconPosition.SetActive(true);

        // ローディングアイコン生成
        var loadingIcon = LoadingIcon.InstantiateTo(loadingIconPosition, false, LoadingIcon.Type.Default);

        // Same replacement of the current model as in OnSenderButton.
        matching = new LocationMatchingUserSelectAsReceiverModel(Game.User, sails);

        StartMatching(dateTime)
            .Done(result =>
            {
                waitMatchingObserver = Observable
                    .Timer(TimeSpan.FromSeconds(result.waitSeconds))
                    .Subscribe(_ =>
                    {
                        Api.LocationMatchingApi.Search(result.locationMatchingId)
	                        .Done(matchers =>
	                        {
		                        if (loadingIcon != null) loadingIcon.Destroy();

		                        matchFound.Set(true);

		                        if (matchers.IsEmpty())
		                        {
			                        cancelMatching.SetActive(true);

			                        matching.Cancel();
		                        }
		                        else
		                        {
			                        OpenMatchingSelectView(matchers);
		                        }

				                senderButton.isEnabled = CanMarry(candidates, true);
				                receiverButton.isEnabled = CanMarry(candidates, false) && !isCapacityOver;
				                historyButton.isEnabled = true;
				                helpButton.isEnabled = true;
	                        });
                    })
                    .AddTo(this);
            })
            .AddTo(this);
    }
}
