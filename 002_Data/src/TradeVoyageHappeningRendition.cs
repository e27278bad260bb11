/*
 * Drives the compass animation shown while a trade ship's voyage event plays out, and gives each
 * stage as a promise that resolves once the Animator's layer 0 reaches the end of the state of the
 * same name. Initialize freezes the Animator and hides the reduce-wait button. PlayStart,
 * PlayHappening or PlayWaiting, PlayHappeningResult and PlayComplete then set triggers in turn,
 * and each hides the admiral avatar and comment. Callers chain the promises to sequence the
 * stages.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UniPromise;
using System;


public class TradeVoyageHappeningRendition : MonoBehaviour
{
    /// <summary> 針の音 </summary>
    private const string needleSE = "se_trade_happening_needle_of_compass";

    /// <summary> コンパスが開く時の音 </summary>
    private const string compassOpenSE = "se_trade_happening_compass_open";

    /// <summary> アニメータ </summary>
    [SerializeField]
    private Animator animator;

    /// <summary> 残り終了時間 </summary>
    [SerializeField]
    private UILabel remainedEndTimeText;

    /// <summary> 提督アバター </summary>
    [SerializeField]
    private UIAvatarView avatarView;

    /// <summary> 提督コメント </summary>
    [SerializeField]
    private GameObject avatarComment;

    /// <summary> 針</summary>
    [SerializeField]
    private GameObject needle;

    /// <summary> 一定間隔で音を鳴らすための差 </summary>
    [SerializeField]
    private float deltaDifference = 120f;

    /// <summary> 待ち時間を縮めるボタン </summary>
    [SerializeField]
    private GameObject reduceWaitingTimeButtonObject;

    /// <summary> 水晶数 </summary>
    [SerializeField]
    private UILabel reduceWaitingTimeCrystalLabel;

    /// <summary> 待ち時間縮めボタン </summary>
    public Action onReduceButton;

    /// <summary> 提督アバタービュー </summary>
    public UIAvatarView AvatarView { get { return avatarView; } }

    /// <summary> 提督コメント 表示非表示 </summary>
    public bool AvatarCommentActive { set { avatarComment.SetActive(value); } }

    /// <summary>
    /// <para> 初期化 </para>
    /// <para> 提督の表示、アニメーションを停止状態にする </para>
    /// </summary>
    public void Initialize(int reduceTimeCrystal)
    {
        // The Animator stays off until a Play method turns it back on, so no state runs before the
        // caller starts a stage.
        animator.enabled = false;
        avatarView.gameObject.SetActive(true);
        reduceWaitingTimeButtonObject.SetActive(false);  // 初期化完了まで押せないように
        reduceWaitingTimeCrystalLabel.text = reduceTimeCrystal.ToString();
    }


    /// <summary>
    /// <para> 航路イベント開始時の再生 </para>
    /// <para> Start終了まで待つ </para>
    /// </summary>
    public Promise<Unit> PlayStart()
    {
        Deferred<Unit> defferd = new Deferred<Unit>();

        animator.enabled = true;

        avatarView.gameObject.SetActive(false);
        AvatarCommentActive = false;

        animator.Play("Start");

        // The deferred resolves in the first frame in which the Start state has played through;
        // Take(1) then ends the watch, and AddTo disposes it with this component.
        this.UpdateAsObservable().Where(_ => IsEndStartAnimation())
                                 .Take(1)
                                 .Subscribe(_ =>
                                 {
                                     defferd.Resolve(Unit.Default);
                                 })
                                 .AddTo(this);

        return defferd;
    }


    /// <summary>
    /// <para> イベント/フェア/海賊などが起こる再生 </para>
    /// </summary>
    public Promise<Unit> PlayHappening(TradeShipVoyageEventModel voyageEvent)
    {
        // Starts a needle-sound watcher that runs until this component is destroyed.
        PlayCompassSE();

        avatarView.gameObject.SetActive(false);
        AvatarCommentActive = false;

        // Pirate and positive-selection events play Positive and then a success or fail result,
        // fair wind plays Positive only, and any other event plays Negative. Pirate is checked
        // first, so it wins whatever the other flags are.
        if (voyageEvent.IsPirate)
        {
            return PlayPositive().Then(_ =>
            {
                return PlayHappeningResult(voyageEvent.IsSuccess);
            });
        }
        else if (voyageEvent.IsPositiveSelected)
        {
            return PlayPositive().Then(_ =>
            {
                return PlayHappeningResult(voyageEvent.IsSuccess);
            });
        }
        else if (voyageEvent.IsFairWind)
        {
            return PlayPositive();
        }
        else
        {
            return PlayNegative();
        }
    }



    /// <summary>
    /// <para> 待ち中の再生 </para>
    /// </summary>
    public Promise<Unit> PlayWaiting(TradeShipVoyageEventModel voyageEvent)
    {
        avatarView.gameObject.SetActive(false);
        AvatarCommentActive = false;
        // Waiting always plays the Negative selection, whatever event is passed in.
        return PlayNegative();
    }


    /// <summary>
    /// <para> 依頼の結果を再生 </para>
    /// </summary>
    public Promise<Unit> PlayHappeningResult(bool isSuccess)
    {
        avatarView.gameObject.SetActive(false);
        AvatarCommentActive = false;
        animator.enabled = true;
        // Positive is set alongside the result trigger, but the promise waits only on the result
        // state.
        animator.SetTrigger("Positive");
        // 遷移を待つPromise
        Deferred<Unit> defferd = new Deferred<Unit>();

        // トリガー名
        string trigaeName = string.Empty;
        System.Random random = new System.Random();
        // Next(5) returns 0 to 4, so number is 1 to 5; with 3, the two-digit format gives
        // "Success03" on success and "Fail03" on failure.
        int number = random.Next(5) + 1;

        if (isSuccess)
        {
            trigaeName = string.Format("Success{0:00}", number);
        }
        else
        {
            trigaeName = string.Format("Fail{0:00}", number);
        }
        animator.SetTrigger(trigaeName);

        // The trigger name doubles as the state name, so the Animator needs a state named exactly
        // like each numbered trigger.
        this.UpdateAsObservable().Where(_ => IsAnimation(trigaeName))
                                 .Take(1)
                                 .Subscribe(_ =>
                                 {
                                     // 遷移完了でPromise Resolve
                                     defferd.Resolve(Unit.Default);
                                 })
                                 .AddTo(this);

        return defferd;
    }


    /// <summary>
    /// <para> 終了時の再生 </para>
    /// </summary>
    public void PlayComplete()
    {
        avatarView.gameObject.SetActive(false);
        AvatarCommentActive = false;
        animator.SetTrigger("CurtainOpen");
    }


    /// <summary>
    /// <para> 残りの時間を更新 </para>
    /// </summary>
    public void UpdateRemainedEndTime(int remainTime)
    {
        remainedEndTimeText.text = GameTimeHelper.GetHHMMSSTimeText(remainTime, false);
    }


    /// <summary>
    /// <para> 待ち時間縮めボタンの有効無効を切り替え </para>
    /// </summary>
    public void ChangeReduceWaitingTimeButtonEnable(bool enable)
    {
        reduceWaitingTimeButtonObject.SetActive(enable);
    }


    /// <summary>
    /// <para> Positiveのアニメーション再生 </para>
    /// </summary>
    private Promise<Unit> PlayPositive()
    {
        return PlaySelection("Positive");
    }


    /// <summary>
    /// <para> Negativeのアニメーション再生 </para>
    /// </summary>
    private Promise<Unit> PlayNegative()
    {
        return PlaySelection("Negative");
    }


    /// <summary>
    /// <para> トリガー名を引数に商船選択時の再生 </para>
    /// </summary>
    private Promise<Unit> PlaySelection(string triggerName)
    {
        // Turned on here because Initialize leaves it off; PlayPositive and PlayNegative both come
        // through this method.
        animator.enabled = true;

        // 遷移を待つPromise
        Deferred<Unit> defferd = new Deferred<Unit>();

        // アニメーション再生開始
        animator.SetTrigger(triggerName);

        // アニメーションを監視
        this.UpdateAsObservable().Where(_ => IsAnimation(triggerName))
                                 .Take(1)
                                 .Subscribe(_ =>
                                 {
                                     defferd.Resolve(Unit.Default);
                                 })
                                 .AddTo(this);

        return defferd;
    }


    /// <summary>
    /// <para> 針の音を鳴らす </para>
    /// </summary>
    private void PlayCompassSE()
    {
        SingletonBehaviour<SoundManager>.Instance.PlaySound(compassOpenSE, 0);

        // The needle's z angle at this moment is the reference for the first tick.
        var delta = needle.transform.eulerAngles.z;

        // 一定間隔で音を鳴らすために監視
        this.UpdateAsObservable().Subscribe(_ =>
        {
            // 現在の角度
            var current = needle.transform.eulerAngles.z;

            // 角度の差が一定以上なら音を鳴らす
            if (Mathf.Abs(delta - current) >= deltaDifference)
            {
                // With the default 120, a needle that turns from 10 to 130 degrees ticks once, and
                // 130 becomes the new reference. eulerAngles.z stays within 0 to 360, so a turn
                // across 0, say from 350 to 5, gives 345 and also ticks.
                SingletonBehaviour<SoundManager>.Instance.PlaySound(needleSE, 0);
                delta = current;
            }

        }).AddTo(this);
    }


    /// <summary>Startアニメーションの遷移状況 </summary>
    private bool IsEndStartAnimation()
    {
        return IsAnimation("Start");
    }


    /// <summary>CurtainOpenアニメーションの遷移状況 </summary>
    private bool IsEndCurtainOpenAnimation()
    {
        return IsAnimation("CurtainOpen");
    }


    /// <summary>指定アニメーションの遷移状況 </summary>
    private bool IsAnimation(string trigger)
    {
        var currentState = animator.GetCurrentAnimatorStateInfo(0);
        // Only layer 0 is checked. normalizedTime reaches 1 after one full pass of the state, so a
        // looping state counts as ended after its first loop.
        return currentState.IsName(trigger) && currentState.normalizedTime >= 1.0f;
    }

    /// <summary>
    /// Calls onReduceButton when one is assigned, otherwise does nothing.
    /// </summary>
    public void OnReduceButton()
    {
        if (onReduceButton != null)
        {
            onReduceButton();
        }
    }
}
