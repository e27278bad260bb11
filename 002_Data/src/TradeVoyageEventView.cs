/*
 * Shows one trade-voyage event (fair wind, pirate, wreck or positive happening), takes the
 * player's positive or negative choice, and plays the happening rendition for the outcome. One of
 * the Initialize overloads must run before the view appears. Initialize fills the labels, starts
 * the think-time countdown and listens on VoyageController.EventDecide for a decision the user did
 * not make. Decisions from the buttons, from that stream and from a conflict all go through the
 * rendition and then OnDecideCompleted. That method either opens the result view at once or counts
 * down until the event ends. voyageEvent is re-read from tradeShip.Voyage by Id at several steps
 * so later steps see the updated event, and LockClose/UnLockClose control whether the view may be
 * closed.
 */
using System;
using UniLinq;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;

public class TradeVoyageEventView : NavigationUI
{
    [SerializeField]
    UILabel eventDescriptionLabel;

    [SerializeField]
    UILabel decideThinkTimeLabel;

    [SerializeField]
    UILabel positiveSelectionLabel;

    [SerializeField]
    UILabel negativeSelectionLabel;

    [SerializeField]
    UILabel selectedLabel;

    [SerializeField]
    UILabel avatarCommentLabel;

    [SerializeField]
    UITextureLoader eventTexture;

    [SerializeField]
    UIButton closeButton;

    [SerializeField]
    TradeVoyageHappeningRendition happeningRendition;

    [SerializeField]
    GameObject selectButtons;

    [SerializeField]
    GameObject piretesDetailButton;

    TradeShipModel tradeShip;
    TradeShipVoyageEventModel voyageEvent;
    /// <summary>
    /// Cleared by LockClose while a decision or result animation plays and set again by
    /// UnLockClose; IsClosable reports it.
    /// </summary>
    bool closable = true;
    /// <summary>
    /// Per-second end countdown started by OnDecideCompleted; it is kept so a later call can
    /// dispose the old one instead of running two countdowns.
    /// </summary>
    IDisposable waitCountdown;

    /// <summary>
    /// Shows the voyage's current event.
    /// </summary>
    public void Initialize()
    {
        tradeShip = Game.User.TradeShip;
        voyageEvent = tradeShip.Voyage.CurrentEvent;
        _Initialize();
    }

    /// <summary>
    /// Shows the given event instead of Voyage.CurrentEvent; tradeShip is still the user's ship.
    /// </summary>
    public void Initialize(TradeShipVoyageEventModel voyageEvent)
    {
        tradeShip = Game.User.TradeShip;
        this.voyageEvent = voyageEvent;
        _Initialize();
    }

    /// <summary>
    /// Shared setup for both overloads; voyageEvent and tradeShip must already be set.
    /// </summary>
    void _Initialize()
    {
        SetLabels();
        UpdateThinkTimeLabel();

        //イベント選択分岐
        TradeManager.VoyageController.EventDecide
            .Where(e => !e.IsUserSelected)
            .First()
            .Subscribe(e =>
            {
                // Only the first decision not made by the user is handled here; its stored
                // selection drives the same start-then-happening sequence as CallDecideApi, but
                // without a server call.
                var sel = e.IsPositiveSelected ? VoyageEventSelection.Positive : VoyageEventSelection.Negative;
                happeningRendition.PlayStart()
                    .WithLock(UIManager.LockType.Transparent)
                    .Then(_ => PlayHappening(sel))
                    .AddTo(this)
                    .Done(_ =>
                    {
                        // Both Done handlers run on success: the result flow first, then closing
                        // is allowed again.
                        OnDecideCompleted();
                    })
                    .Done(_ =>
                    {
                        UnLockClose();
                    })
                    .Conflict(message =>
                    {
                        OnDecideConflict(message);
                    })
                    .AddTo(this);
            })
            .AddTo(this);

        // Refreshes the remaining decide time every second until arrival, and stops at the first
        // tick where the event is waiting for its outcome.
        AlrezoObservable.EverySecondUntil(tradeShip.Voyage.ArrivalAt).TakeWhile(_ => !voyageEvent.IsWaiting)
            .Subscribe(_ => UpdateThinkTimeLabel())
            .AddTo(this);

        var captainAvatarId = tradeShip.Voyage.CaptainAvatarId;
        happeningRendition.AvatarView.PrepareLoadingIcon();
        // The avatar loads asynchronously, so the loading icon is prepared before the fetch.
        AvatarModelPool.Fetch(captainAvatarId).Done(avatar => happeningRendition.AvatarView.Load(avatar));

        // A pirate's animation depends on its strength and escape odds, fair wind stays idle, and
        // every other category shows Hate("Happening").
        if (voyageEvent.IsPirate)
        {
            SetPirateAnimation();
        }
        else if (voyageEvent.IsFairWind)
        {
            happeningRendition.AvatarView.AnimationRequest = AnimationRequest.Avatar.Idle();
        }
        else
        {
            happeningRendition.AvatarView.AnimationRequest = AnimationRequest.Avatar.Hate("Happening");
        }

        //イベント待機中はすでにその他貿易partで終了している可能性もあるので
        if (!voyageEvent.IsWaiting && !voyageEvent.IsEnded)
        {
            // Skipped for waiting or ended events, because OnAppear replays the happening for
            // those instead.
            eventTexture.Load(voyageEvent.EventImagePath, false);
        }

        // The rendition gets the crystal price for reducing the wait, and its reduce button calls
        // OnHappeningWaitReduce.
        happeningRendition.Initialize(Game.Mst.TradeSetting.ReduceWaitingTimeCrystal);
        happeningRendition.onReduceButton = OnHappeningWaitReduce;
    }

    protected override void OnAppear()
    {
        base.OnAppear();

        // The selection comes from the stored IsPositiveSelected, so an event with no choice yet
        // would give Negative; neither branch below runs in that case.
        var selection = voyageEvent.IsPositiveSelected
            ? VoyageEventSelection.Positive
            : VoyageEventSelection.Negative;

        //選択済みでイベント終了済みなら選択肢を選んで待機中のviewに戻った場合のみ
        if (voyageEvent.IsWaiting || voyageEvent.IsEnded)
        {
            // Replays the recorded choice without calling the server.
            PlayHappening(selection)
                .Done(_ => OnDecideCompleted())
                .AddTo(this);
        }

        //選択済みで終了していないなら選択肢を選んで待機中のviewに戻った場合
        if (voyageEvent.IsWaiting)
        {
            happeningRendition.ChangeReduceWaitingTimeButtonEnable(!voyageEvent.IsEnded);
        }
    }

    /// <summary>
    /// Sets the description and the two choice labels by category. Sea, Port, HappeningNegative and
    /// Sbicard throw because they do not use this view, and any unknown value throws with its
    /// number.
    /// </summary>
    void SetLabels()
    {
        if (voyageEvent.IsFairWind)
        {
            eventDescriptionLabel.text = Localization.Get("TradeShip.VoyageEvent.EncountDescription.FairWind");
        }
        else
        {
            eventDescriptionLabel.text = Localization.Format("TradeShip.VoyageEvent.EncountDescription", voyageEvent.EventName);
        }

        // The pirate details button is hidden by default and shown again only in the Pirate case.
        piretesDetailButton.SetActive(false);

        switch (voyageEvent.category)
        {
            case VoyageEventCategory.HappeningPositive:
            case VoyageEventCategory.Wreck:
                positiveSelectionLabel.text = Localization.Get("TradeShip.Selected.Positive");
                negativeSelectionLabel.text = Localization.Get("TradeShip.Selected.Negative");
                break;

            case VoyageEventCategory.Pirate:
                happeningRendition.AvatarCommentActive = true;

                piretesDetailButton.SetActive(true);
                // Strength and escape messages are shown on two lines in the avatar's comment.
                avatarCommentLabel.text = voyageEvent.PirateStrengthMessage + Environment.NewLine + voyageEvent.PirateEscapeMessage;

                if (voyageEvent.IsGroupEvent)
                {
                    // In a pirate group, every event after the first uses the Escape description
                    // text.
                    if (!tradeShip.Voyage.IsFirstGroupEvent(voyageEvent))
                    {
                        eventDescriptionLabel.text = Localization.Format("TradeShip.VoyageEvent.EncountDescription.Escape", voyageEvent.EventName);
                    }
                }

                positiveSelectionLabel.text = Localization.Get("TradeShip.Selected.Positive.Pirate");
                negativeSelectionLabel.text = Localization.Get("TradeShip.Selected.Negative.Pirate");
                break;

            case VoyageEventCategory.Sea:
            case VoyageEventCategory.Port:
            case VoyageEventCategory.HappeningNegative:
            case VoyageEventCategory.Sbicard:
                throw new ArgumentOutOfRangeException("invalid enum : " + voyageEvent.category + "はこのViewを使用しません");

            case VoyageEventCategory.FairWind:
                positiveSelectionLabel.text = Localization.Get("TradeShip.Selected.Positive.FairWind");
                negativeSelectionLabel.text = Localization.Get("TradeShip.Selected.Negative.FairWind");
                break;

            default:
                throw new ArgumentOutOfRangeException("actual enum : " + (int)voyageEvent.category);
        }
    }

    /// <summary>
    /// Weak pirates (VeryLow/Low) with High/VeryHigh escape odds give an Idle animation, and strong
    /// ones (High/VeryHigh) with Low/VeryLow odds give Hate("Happening"). Any mix, for example Low
    /// strength with Low escape, falls to plain Hate().
    /// </summary>
    void SetPirateAnimation()
    {
        var strength = TradeDecorator.CalcPirateStrength(voyageEvent.PirateStrength);
        var escape = TradeDecorator.CalcPirateEscapeProbability(voyageEvent.PirateEscapeProbability);

        if ((strength == TradeDecorator.PirateStrength.VeryLow || strength == TradeDecorator.PirateStrength.Low)
            && (escape == TradeDecorator.PirateEscapeProbability.VeryHigh || escape == TradeDecorator.PirateEscapeProbability.High))
        {
            happeningRendition.AvatarView.AnimationRequest = AnimationRequest.Idle();
        }
        else if ((strength == TradeDecorator.PirateStrength.VeryHigh || strength == TradeDecorator.PirateStrength.High)
                 && (escape == TradeDecorator.PirateEscapeProbability.VeryLow || escape == TradeDecorator.PirateEscapeProbability.Low))
        {
            happeningRendition.AvatarView.AnimationRequest = AnimationRequest.Avatar.Hate("Happening");
        }
        else
        {
            happeningRendition.AvatarView.AnimationRequest = AnimationRequest.Avatar.Hate();
        }
    }

    void UpdateThinkTimeLabel()
    {
        // Remaining seconds are truncated to a whole number before formatting, so 59.9 s shows as
        // 59.
        decideThinkTimeLabel.text = GameTimeHelper.GetHHMMSSTimeText((int)voyageEvent.RemainedDecideTime.TotalSeconds);
    }

    /// <summary>
    /// The message is shown and closing is locked before anything plays. EventActionDecide runs
    /// only after PlayStart. The event is then re-read so PlayHappening sees the server's result,
    /// and only then is OnDecideCompleted called.
    /// </summary>
    void CallDecideApi(VoyageEventSelection selection)
    {
        if (!tradeShip.Voyage.IsEncounteringEvent)
        {
            // This only logs; the call still goes ahead.
            Debug.LogError("ハプニング選択で現在イベントがnullなのでなにかおかしいぞ");
        }

        //ハプニングによって全体時間が変わるため, ローカルのリアルタイム用の更新処理が正しく動くようにガワを書き換える
        if (voyageEvent.category == VoyageEventCategory.Wreck
            || voyageEvent.category == VoyageEventCategory.HappeningPositive)
        {
            // A negative choice on a wreck or positive happening starts a wait, so the reduce-wait
            // button is enabled.
            if (selection == VoyageEventSelection.Negative)
            {
                happeningRendition.ChangeReduceWaitingTimeButtonEnable(true);
            }
        }

        // The description uses the user-selected text because this path always comes from a
        // button.
        ShowHappeningMessage(voyageEvent.category, selection, true);
        LockClose();

        happeningRendition.PlayStart()
            .WithLock(UIManager.LockType.Transparent)
            .Then(_ => TradeManager.VoyageController.EventActionDecide(voyageEvent.Id, selection))
            .AddTo(this)
            .Then(_ =>
            {
                // Replaces the stale model so the rendition and OnDecideCompleted work from the
                // decided event.
                voyageEvent = tradeShip.Voyage.SearchEvent(voyageEvent.Id);

                return happeningRendition.PlayHappening(voyageEvent);
            })
            .AddTo(this)
            .Done(_ =>
            {
                OnDecideCompleted();
            })
            .Done(_ =>
            {
                UnLockClose();
            })
            .Conflict(message =>
            {
                OnDecideConflict(message);
            })
            .AddTo(this);
    }

    void OnDecideConflict(string message)
    {
        // Re-reads the event so the OK handler below replays whichever selection the server
        // recorded, not the one the user pressed.
        voyageEvent = tradeShip.Voyage.SearchEvent(voyageEvent.Id);
        UnLockClose();

        var window = ConfirmWindow.GenerateOK(message);
        window.onOK = _ =>
        {
            var sel = voyageEvent.IsPositiveSelected ? VoyageEventSelection.Positive : VoyageEventSelection.Negative;
            PlayHappening(sel)
                .Done(u =>
                {
                    OnDecideCompleted();
                    UnLockClose();
                });
        };
    }

    /// <summary>
    /// Fills selectedLabel and the waiting description for the choice made. For a negative choice
    /// on HappeningPositive or Wreck, the label shows the Waiting text instead of the negative
    /// label. Categories not listed leave commentSelectedStr empty.
    /// </summary>
    void ShowHappeningMessage(VoyageEventCategory category, VoyageEventSelection selection, bool isUserSelect)
    {
        var commentSelectedStr = string.Empty;
        switch (category)
        {
            case VoyageEventCategory.HappeningPositive:
            case VoyageEventCategory.Wreck:

                if (selection == VoyageEventSelection.Positive)
                {
                    selectedLabel.text = positiveSelectionLabel.text;
                    commentSelectedStr = Localization.Get("TradeShip.Selected.Positive");
                }
                else
                {
                    selectedLabel.text = Localization.Get("TradeShip.Selected.Negative.Waiting");
                    commentSelectedStr = Localization.Get("TradeShip.Selected.Negative");
                }
                break;

            case VoyageEventCategory.Pirate:

                if (selection == VoyageEventSelection.Positive)
                {
                    selectedLabel.text = positiveSelectionLabel.text;
                    commentSelectedStr = Localization.Get("TradeShip.Selected.Positive.Pirate");
                }
                else
                {
                    selectedLabel.text = negativeSelectionLabel.text;
                    commentSelectedStr = Localization.Get("TradeShip.Selected.Negative.Pirate");
                }
                break;

            case VoyageEventCategory.FairWind:

                if (selection == VoyageEventSelection.Positive)
                {
                    selectedLabel.text = positiveSelectionLabel.text;
                    commentSelectedStr = Localization.Get("TradeShip.Selected.Positive.FairWind");
                }
                else
                {
                    selectedLabel.text = negativeSelectionLabel.text;
                    commentSelectedStr = Localization.Get("TradeShip.Selected.Negative.FairWind");
                }
                break;
        }

        if (isUserSelect)
        {
            eventDescriptionLabel.text = Localization.Format("TradeShip.VoyageEvent.Waiting.UserSelected", voyageEvent.EventName, commentSelectedStr);
        }
        else
        {
            // Only the captain-selected text resets the description colour to white.
            eventDescriptionLabel.color = Color.white;
            eventDescriptionLabel.text = Localization.Format("TradeShip.VoyageEvent.Waiting.CaptainSelected", voyageEvent.EventName, commentSelectedStr);
        }

        // The choice buttons are hidden in every case, since a choice is already made.
        selectButtons.SetActive(false);
    }

    /// <summary>
    /// Re-reads the event and picks the user or captain wording from its IsUserSelected, then
    /// returns the rendition's promise.
    /// </summary>
    UniPromise.Promise<UniRx.Unit> PlayHappening(VoyageEventSelection selection)
    {
        voyageEvent = tradeShip.Voyage.SearchEvent(voyageEvent.Id);

        ShowHappeningMessage(voyageEvent.category, selection, voyageEvent.IsUserSelected);

        return happeningRendition.PlayHappening(voyageEvent);
    }

    /// <summary>
    /// Works from a fresh copy of the event. Pirates and positive choices go straight to the result
    /// view. Otherwise a countdown shows the time left each second. It completes at arrival or once
    /// the captured event reports IsEnded, and then plays the success or failure result before
    /// opening the result view.
    /// </summary>
    void OnDecideCompleted()
    {
        var updateEvent = tradeShip.Voyage.SearchEvent(voyageEvent.Id);

        if (updateEvent.IsPirate || updateEvent.IsPositiveSelected)
        {
            ShowEventResultView(updateEvent);
        }
        else
        {
            // Drops an earlier countdown, for example one started before a wait reduction, so only
            // one keeps updating the rendition.
            if (waitCountdown != null)
            {
                waitCountdown.Dispose();
            }

            waitCountdown = AlrezoObservable.EverySecondUntil(tradeShip.Voyage.ArrivalAt)
            .TakeWhile(_ => !updateEvent.IsEnded)
            .Subscribe(_ =>
                happeningRendition.UpdateRemainedEndTime((int)updateEvent.RemainedEndTime.TotalSeconds)
            , () =>
            {
                // Closing is blocked and the reduce button disabled while the result animation
                // plays.
                LockClose();
                happeningRendition.ChangeReduceWaitingTimeButtonEnable(false);

                happeningRendition.PlayHappeningResult(updateEvent.IsSuccess)
                    .Done(_ => ShowEventResultView(updateEvent))
                    .Done(_ => UnLockClose());
            })
            .AddTo(this);
        }
    }

    /// <summary>
    /// Fair-wind events use their own prefab; other events use the shared result view.
    /// </summary>
    void ShowEventResultView(TradeShipVoyageEventModel resultEvent)
    {
        happeningRendition.PlayComplete();

        TradeVoyageEventResultView result = null;

        if (resultEvent.IsFairWind)
        {
            result = UIManager.Instance.GenerateUI<TradeVoyageEventResultView>("TradeVoyageFairWindResultView");
        }
        else
        {
            result = UIManager.Instance.GenerateUI<TradeVoyageEventResultView>("TradeVoyageEventResultView");
        }

        result.Open();
        result.Initialize(resultEvent);
        // Closing the result view also closes the navigation's base UI, and this view with it.
        result.OnDisappearing = () =>
        {
            navigation.BaseUI.Close();
        };
        navigation.BaseUI.AddChild(result);

        // The result closes itself after 5 minutes on success or 15 seconds otherwise, unless the
        // user closes it first.
        var timeToClose = resultEvent.IsSuccess
                                ? TimeSpan.FromMinutes(5)
                                : TimeSpan.FromSeconds(15);

        Observable.ReturnUnit().Delay(timeToClose).Subscribe(_ => result.CloseView()).AddTo(this);
    }

    /// <summary>
    /// Fighting calls the server straight away. Escaping first asks for confirmation and needs more
    /// fuel than the escape costs.
    /// </summary>
    void CallDecideApiPirate(VoyageEventSelection selection)
    {
        var escapeConsumeFuel = Game.Mst.TradeSetting.EscapeConsumeFuel;

        // 戦えのみコールする
        if (selection == VoyageEventSelection.Positive)
        {
            CallDecideApi(selection);
        }

        // 逃走は確認出すしOKだったら撒き散らした数を表示してからコールする
        if (selection == VoyageEventSelection.Negative)
        {
            // The comparison is strict: with 10 fuel and an escape cost of 10, the not-enough
            // notice is shown.
            if (tradeShip.CurrentFuel > escapeConsumeFuel)
            {
                // Escapes still allowed are shown as limit minus ended escapes in the group; for
                // example, a limit of 3 with 1 ended escape shows 2.
                var count = tradeShip.Voyage.SearchGroupEvent(voyageEvent.EventGroupId.Value)
                    .Where(pred => !pred.IsPositiveSelected) // 逃げたイベント
                    .Where(pred => pred.IsEnded) // 確実な数を取るために逃げたイベントで終了してるもの
                    .Count(); // 逃げた数
                var limit = Game.Mst.TradeSetting.EscapePirateLimit;
                var window = AvatarConfirmWindow.GenerateOKCancel(
                    Localization.Format("TradeShip.Selected.Confirm.Negative.Pirate", escapeConsumeFuel, limit - count),
                    tradeShip.CaptainAvatar,
                    AnimationRequest.Avatar.Idle());

                window.DescriptionLabel.color = Color.white;
                window.onOK = r => CallDecideApi(selection);

                //ボタン以外(アプリ内アイテムを使用した場合など)で逃走が選ばれた場合ウインドウを閉じる。
                TradeManager.VoyageController.EventDecide
                    .Where(e => !e.IsUserSelected)
                    .First()
                    .Subscribe(e => window.Close())
                    .AddTo(window);
            }
            else
            {
                AvatarConfirmWindow.GenerateOK(Localization.Get("TradeShip.Selected.Confirm.Negative.Pirate.NotEnough")
                    , tradeShip.CaptainAvatar
                    , AnimationRequest.Avatar.Tired());
            }
        }
    }

    void UnLockClose()
    {
        closeButton.isEnabled = true;
        closable = true;
    }

    void LockClose()
    {
        closeButton.isEnabled = false;
        closable = false;
    }

    /// <summary>
    /// Lets the owner check whether closing is allowed.
    /// </summary>
    public bool IsClosable() { return closable; }

    /// <summary>
    /// Pirate events go through the fight/escape handling; every other category calls the server
    /// directly.
    /// </summary>
    public void OnPositiveDecideButton()
    {
        if (voyageEvent.IsPirate)
        {
            CallDecideApiPirate(VoyageEventSelection.Positive);
        }
        else
        {
            CallDecideApi(VoyageEventSelection.Positive);
        }
    }

    public void OnNegativeDecideButton()
    {
        if (voyageEvent.IsPirate)
        {
            // Counts ended escapes in this pirate group, the same way as CallDecideApiPirate.
            var count = tradeShip.Voyage.SearchGroupEvent(voyageEvent.EventGroupId.Value)
                .Where(pred => !pred.IsPositiveSelected) // 逃げたイベント
                .Where(pred => pred.IsEnded) // 確実な数を取るために逃げたイベントで終了してるもの
                .Count(); // 逃げた数
            var limit = Game.Mst.TradeSetting.EscapePirateLimit;
            // When the count equals EscapePirateLimit, a refusal notice is shown instead of the
            // fuel confirmation.
            if (count == limit)
            {
                AvatarConfirmWindow.GenerateOK(
                    Localization.Get("TradeShip.Selected.Confirm.Negative.Pirate.EscapeLimit"),
                    tradeShip.CaptainAvatar,
                    AnimationRequest.Avatar.Hate());
            }
            else
            {
                CallDecideApiPirate(VoyageEventSelection.Negative);
            }
        }
        else
        {
            CallDecideApi(VoyageEventSelection.Negative);
        }
    }

    /// <summary>
    /// Opens the pirate details for the current event's name and pirate master data.
    /// </summary>
    public void OnPiratesDetailButton()
    {
        var window = UIManager.Instance.PresentUI<TradeVoyagePiratesDetailView>();
        window.Initialize(voyageEvent.EventName, voyageEvent.MstPirate);
    }

    /// <summary>
    /// Asks for confirmation before spending crystals to shorten the wait. On use, it disables the
    /// reduce button, charges only when the price is above zero, and calls ReduceWaitingTime. It
    /// then runs OnDecideCompleted, which replaces the running countdown with one based on the
    /// updated event.
    /// </summary>
    void OnHappeningWaitReduce()
    {
        int needCrystal = Game.Mst.TradeSetting.ReduceWaitingTimeCrystal;
        var window = UseDiamondWindow.GenerateYesNo(
            Localization.Get("TradeShip.VoyageEvent.ReduceWaitingTime.Message"),
            needCrystal, string.Empty);

        window.onUseCrystal = (applyMethod) =>
        {
            happeningRendition.ChangeReduceWaitingTimeButtonEnable(false);

            if (needCrystal > 0)
            {
                applyMethod(needCrystal, Vector3.zero);
            }

            window.Close();

            TradeManager.VoyageController.ReduceWaitingTime(voyageEvent.Id)
                .Done(_ =>
                {
                    OnDecideCompleted();
                })
                .Done(_ =>
                {
                    UnLockClose();
                })
                .AddTo(this);
        };
    }
}
