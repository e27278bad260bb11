/*
 * Turns avatar and proposal state into sequences queued on SequenceManager. StartInterval launches
 * a coroutine that runs CheckIntervalEvent every intervalSec seconds and then tells
 * SequenceManager to start what is queued; CheckAllEvent and CheckTradeEvent run the same checks
 * on demand. Time-based checks (force retirement, birth and growth, received offers, icon notices)
 * use the window from lastCheckIntervalEventAt to CheckNow, so each age threshold fires in only
 * one pass. Proposal checks run only when the last proposal download is newer than the last
 * proposal check. CheckNow is shared by both check paths and is reset at the start of each.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class AvatarEventChecker : SingletonBehaviour<AvatarEventChecker>
{
    /// <summary>
    /// 毎時間のイベントチェックに制限をかける秒数
    /// </summary>
    public int intervalSec = 1;

    /// <summary>
    /// Set when a proposal reload completes; CheckProposalEvent skips unless this is later than
    /// lastCheckProposalEventAt.
    /// </summary>
    private GameTime lastUpdateProposalAt;
    /// <summary>
    /// Start time of the last completed proposal check, copied from CheckNow.
    /// </summary>
    private GameTime lastCheckProposalEventAt;
    /// <summary>
    /// Start time of the previous interval pass; it is the lower bound of the age window in
    /// CheckBecomeAge.
    /// </summary>
    private GameTime lastCheckIntervalEventAt;
    /// <summary>
    /// Start time of the check now running, written by both CheckIntervalEvent and
    /// CheckProposalEvent; it is the upper bound of the age window.
    /// </summary>
    private GameTime CheckNow;
    /// <summary>
    /// Called on each interval pass with whether any sent proposal is hesitant and its sender is
    /// still a worker; not called when the sent list is null.
    /// </summary>
    public Action<bool> noticeRetry;
    /// <summary>
    /// Called on each interval pass with whether any sent proposal is rejected and its sender is
    /// still a worker.
    /// </summary>
    public Action<bool> noticeReject;

    /// <summary>
    /// Only mirrors StartInterval and StopInterval calls; it does not inspect the coroutine.
    /// </summary>
    public bool IsActive
    {
        get;
        private set;
    }

    public override void SingleAwake()
    {
        // All three stamps start at the same instant. So CheckProposalEvent skips until a reload
        // finishes, unless isFirstCheck is true, and ages reached before startup never count as
        // newly reached.
        var now = GameTime.Now;
        lastUpdateProposalAt = now;
        lastCheckProposalEventAt=now;
        lastCheckIntervalEventAt=now;
    }

    /// <summary>
    /// インターバルチェック開始
    /// </summary>
    public void StartInterval()
    {
        // Started by its string name so that StopCoroutine with the same string can stop it.
        StartCoroutine("IntervalControl");
        IsActive = true;
    }
    /// <summary>
    /// インターバルチェック停止
    /// </summary>
    public void StopInterval()
    {
        StopCoroutine("IntervalControl");
        IsActive = false;
    }
    /// <summary>
    /// 指定した秒数ごとに時間でチェックするイベント系を発火させる
    /// </summary>
    /// <returns></returns>
    IEnumerator IntervalControl()
    {
        // Each tick queues interval events, starts the sequence manager so they play, then waits;
        // the first check runs at once, with no wait.
        while (true)
        {
            CheckIntervalEvent(false);
            SingletonBehaviour<SequenceManager>.Instance.StartSequence();
            yield return new WaitForSeconds(intervalSec);
        }
    }

    /// <summary>
    /// 見つめる相手の提案情報のみダウンロードし、キャッシュとして残さない
    /// </summary>
    /// <param name="onDownload">ダウンロード後にしたい処理</param>
    public void ReloadProposal(Action<ProposalCollection> onDownload=null)
    {
        // The callback stamps lastUpdateProposalAt with the time the reload finished, which is
        // what lets the next CheckProposalEvent run.
        Game.User.Proposals.Reload((collection) =>
        {
            lastUpdateProposalAt = GameTime.Now;
            if(onDownload != null)
            {
                onDownload(collection);
            }
        });
    }

    /// <summary>
    /// 提案情報を再取得し、結婚成立イベントのチェック
    /// </summary>
    public void ReloadAndCheckProposal()
    {
        ReloadProposal((_)=>
        {
            // Passes false, so the check depends on the reload having just advanced
            // lastUpdateProposalAt.
            CheckProposalEvent(false);
        });        
    }

    /// <summary>
    /// 時間や日付でイベントチェックを発火させるものまで実施
    /// </summary>
    /// <param name="isFirstCheck">初回チェックならtrue</param>
    /// <param name="start">チェック終了後にすぐスタートさせたい場合はtrue</param>
    /// <param name="onEventFinish">スタートした場合はイベント終了後に呼び出すコールバック</param>
    public void CheckAllEvent(bool isFirstCheck, bool start, Action onEventFinish=null)
    {
        // Proposal events are queued before interval events. When start is false nothing is played
        // here and the events stay queued.
        CheckProposalEvent(isFirstCheck);
        CheckIntervalEvent(isFirstCheck);
        if(start)
        {
            SingletonBehaviour<SequenceManager>.Instance.StartSequence(onEventFinish);
        }
    }


    /// <summary>
    /// 出港中の間、強制引退のイベントチェックを実施
    /// </summary>
    /// <param name="onChecked">チェック後に呼び出すコールバック。イベントが発生したならtrue</param>
    public void CheckTradeEvent(Action<bool> onChecked=null)
    {
        // Keeps voyaging workers unless the trade ship is also voyaging. InOcean is true only when
        // the ship exists and both the ship and the avatar are voyaging.
        var workers = SingletonBehaviour<AvatarManager>.Instance.Workers.FindAll((AvatarModel a) => a.IsVoyaging && !InOcean(a));
        // The head is skipped inside CheckEventForceRetire and handled on its own below.
        CheckEventForceRetire(workers);
        var head = workers.Find((AvatarModel c) => c.IsHead);
        if (head != null)
        {
            CheckEventForceRetireHead(head);
        }
        // Wraps onChecked so the branches below need no null check.
        var safetyCall = new Action<bool>((bool hit) =>
        {
            if (onChecked != null)
            {
                onChecked(hit);
            }
        });

        // The check also sees force-retire sequences queued earlier, so true can be reported when
        // this call queued nothing.
        if (SingletonBehaviour<SequenceManager>.Instance.Exists<SequenceForceRetire>() ||
            SingletonBehaviour<SequenceManager>.Instance.Exists<SequenceForceRetireHead>())
        {
            SingletonBehaviour<SequenceManager>.Instance.StartSequence(() =>
            {
                safetyCall(true);
            });
        }
        else
        {
            safetyCall(false);
        }

    }

    /// <summary>
    /// Returns false when the avatar or the trade ship is null.
    /// </summary>
    private bool InOcean(AvatarModel avatar)
    {
        if (avatar == null)
        {
            return false;
        }
        var trader = Game.User.TradeShip;
        if (trader == null)
        {
            return false;
        }
        return trader.IsVoyaging && avatar.IsVoyaging;
    }

    #region 時間・日付によるイベント
    /// <summary>
    /// 時間・日付でチェックするイベント
    /// 時間・日付でチェックするイベントは一定時間ごとにイベントチェックを行う
    /// イベント種類によってチェック時間の条件が違う
    /// </summary>
    /// <param name="isFirst">初回起動時ならtrue</param>
    private void CheckIntervalEvent(bool isFirst)
    {
        // Ages reached after lastCheckIntervalEventAt and no later than this moment count as
        // reached in this pass.
        CheckNow = GameTime.Now;        // チェック開始時間更新

        // No new force-retire sequences are queued while any retire or force-retire sequence is
        // still queued.
        if(!ExistsRetireEvent())
        {
            // スタック発生の恐れがある引退・60歳イベントは先に発火させる
            var workers = SingletonBehaviour<AvatarManager>.Instance.Workers.FindAll((AvatarModel a) => !InOcean(a));
            var head = workers.Find((AvatarModel a) => a.IsHead);
            CheckEventForceRetire(workers);
            CheckEventForceRetireHead(head);
        }
        CheckEventRebuildAvatar();      // 成人・成長発火のイベントチェック

        var proposalCollection = Game.User.Proposals;
        // Received offers raise the achievement only when this is not the first check.
        CheckEventMarriageOffer(proposalCollection.Received, isFirst);   // 届いた交際申込
        CheckIconRetry(proposalCollection.Sent);              // 送った交際申込・保留
        CheckIconReject(proposalCollection.Sent);             // 送った交際申込・拒否
        // Saved only at the end, so CheckBecomeAge during this pass still compares against the
        // previous pass's start time.
        lastCheckIntervalEventAt = CheckNow;
    }

    /// <summary>
    /// 更新中かどうか
    /// 引退・60歳のイベントチェックより優先してイベント発火させる時に使用する
    /// </summary>
    /// <returns></returns>
    private bool ExistsRetireEvent()
    {
        // Returns true if any of the four retirement sequence types is queued.
        if (SingletonBehaviour<SequenceManager>.Instance.Exists<SequenceRetire>())
        {
            // 通常引退
            return true;
        }
        if (SingletonBehaviour<SequenceManager>.Instance.Exists<SequenceRetireHead>())
        {
            // 団長引退
            return true;
        }
        if (SingletonBehaviour<SequenceManager>.Instance.Exists<SequenceForceRetire>())
        {
            // 強制引退
            return true;
        }
        if (SingletonBehaviour<SequenceManager>.Instance.Exists<SequenceForceRetireHead>())
        {
            // 強制引退
            return true;
        }

        return false;
    }

    #endregion

    #region 見つめる相手からの通知を受け取りのみによるイベント
    /// <summary>
    /// 相手からの通知を受け取りのみでチェックするイベント
    /// 時間・日付ではチェックは行わないイベント
    /// </summary>
    /// <param name="isFirstCheck">初回チェックならtrue</param>
    public void CheckProposalEvent(bool isFirstCheck)
    {
        // Does nothing until the proposal collection has been downloaded.
        if (!Game.User.Proposals.IsReady)
        {
            // ダウンロードされてない
            return;
        }

        // Example: a reload at t=100 and a last check at t=105 is skipped; a reload at t=106 runs.
        // A first check ignores both stamps.
        if (!isFirstCheck && lastUpdateProposalAt <= lastCheckProposalEventAt)
        {
            // ダウンロード時間が最終チェック時間より前なら通知に関係する更新されていない
            return;
        }

        CheckNow = GameTime.Now;        // チェック開始時間更新
        var collection = Game.User.Proposals;
        var removeList = new List<ProposalModel>();

        // Accepted received proposals and accepted sent proposals go to the removal list. Rejected
        // sent proposals stay in the collection, and ShowedRejected keeps them from firing twice.
        foreach (var proposal in collection)
        {
            if (proposal.IsReceived && CheckEventMarry(proposal))
            {
                removeList.Add(proposal);
            }
            else if (proposal.IsSent)
            {
                if (CheckEventMarriage(proposal))
                {
                    // 結婚イベント
                    removeList.Add(proposal);

                }
                else if (CheckEventHeartBroken(proposal))
                {
                    // 失恋イベント(もう発生しないので、削除しない)
                }
            }
        }

        // 削除リストを参照して直接削除
        collection.RemoveIds((m) => removeList.Contains(m));
        // Stamped with the pass's start time, so a reload that finishes during the pass still
        // triggers the next check.
        lastCheckProposalEventAt = CheckNow;        // チェック終了時間更新
    }

    /// <summary>
    /// Returns true for every accepted received proposal, whether or not a sequence was queued in
    /// this call, so the caller always removes it.
    /// </summary>
    private bool CheckEventMarry(ProposalModel proposal)
    {
        if (!proposal.IsReceived)
        {
            return false;
        }

        if (proposal.state != ProposalModel.State.Accepted)
        {
            // 承諾するまでは結婚対象にならない
            return false;
        }

        var toAvatar = SingletonBehaviour<AvatarManager>.Instance.FindModelByID(proposal.toAvatarId);

        // イベント
        var exists = SingletonBehaviour<SequenceManager>.Instance.Exists<SequenceProposalMarry>((e) =>
        {
            return e.IsEqual(proposal);
        });
        if (!exists)
        {
            var sequence = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceProposalMarry>(false, false);
            sequence.Initialize(toAvatar, proposal);
            // After the sequence finishes, ReceivedWedded is called. The handler given to Conflict
            // splits the error into AvatarComment and WindowComment texts and shows them in a
            // comment window; closing it unlocks the UI.
            sequence.onSequenceFinish = delegate ()
            {
                proposal.ReceivedWedded().Conflict<UniRx.Unit>((err) =>
                {
                    var messages = ProposalModel.ErrorMassageSplit(err);
                    var window = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow");
                    window.Initialize(
                        toAvatar,
                        messages["AvatarComment"],
                        messages["WindowComment"],
                        AnimationRequest.Avatar.Hate()
                        );
                    window.onClose = () =>
                    {
                        SingletonBehaviour<UIManager>.Instance.Unlock();
                    };
                });
            };
        }
        return true;
    }
    /// <summary>
    /// Returns false, which leaves the proposal in the collection, when the sender is not found
    /// among the manager's avatars or the proposal has no target avatar.
    /// </summary>
    private bool CheckEventMarriage(ProposalModel proposal)
    {
        if (!proposal.IsSent)
        {
            return false;
        }

        if (proposal.state != ProposalModel.State.Accepted)
        {
            // 承諾するまでは結婚対象にならない
            return false;
        }

        // The sender comes from AvatarManager, while the target is taken from the proposal itself.
        var fromAvatar = SingletonBehaviour<AvatarManager>.Instance.FindModelByID(proposal.fromAvatarId);
        var toAvatar = proposal.toAvatar;

        if (fromAvatar == null)
        {
            return false;
        }

        if (toAvatar == null)
        {
            return false;
        }

        // イベント
        var exists = SingletonBehaviour<SequenceManager>.Instance.Exists<SequenceProposalMarriageSuccess>((e) =>
        {
            return e.IsEqual(proposal);
        });
        if (!exists)
        {
            var sequence = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceProposalMarriageSuccess>(false, false);
            sequence.Initialize(fromAvatar, proposal);
            // Same error handling as CheckEventMarry, but it calls Wedded and shows the window for
            // the target avatar.
            sequence.onSequenceFinish = delegate ()
            {
                proposal.Wedded().Conflict<UniRx.Unit>((err) =>
                {
                    var messages = ProposalModel.ErrorMassageSplit(err);
                    var window = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow");
                    window.Initialize(
                        toAvatar,
                        messages["AvatarComment"],
                        messages["WindowComment"],
                        AnimationRequest.Avatar.Hate()
                        );
                    window.onClose = () =>
                    {
                        SingletonBehaviour<UIManager>.Instance.Unlock();
                    };
                });
            };
        }
        return true;
    }
    /// <summary>
    /// Marks a rejection as shown and queues one fail sequence for it.
    /// </summary>
    private bool CheckEventHeartBroken(ProposalModel proposal)
    {
        if (!proposal.IsSent)
        {
            return false;
        }

        if (proposal.state != ProposalModel.State.Rejected)
        {
            // 拒絶するまでは失恋にならない
            return false;
        }

        if(proposal.ShowedRejected)
        {
            return false;
        }
        // Set before the avatar lookups, so if either avatar is missing this proposal never queues
        // a fail sequence on later passes.
        proposal.ShowedRejected = true;

        var fromAvatar = SingletonBehaviour<AvatarManager>.Instance.FindModelByID(proposal.fromAvatarId);
        var toAvatar = proposal.toAvatar;

        if (fromAvatar == null)
        {
            return false;
        }

        if (toAvatar == null)
        {
            return false;
        }
        // Fills in the sender on the proposal, because the fail sequence is initialized from the
        // proposal alone.
        proposal.fromAvatar = fromAvatar;

        var sequence = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceProposalMarriageFail>(false, false);
        sequence.Initialize(proposal);
        return true;
    }
    #endregion

    #region 時間・日付によるイベント
    //「時間・日付でチェックするイベント」内で使用されるイベント

    /// <summary>
    /// 飢餓強制引退イベント
    /// </summary>
    /// <param name="avatars">チェック対象のアバター</param>
    private void CheckEventForceRetire(List<AvatarModel> avatars)
    {
        // リストを控えておかないとコルーチン途中でRemoveされると、その次の要素を読み込まずに処理を終了してしまう
        var list = new List<AvatarModel>(avatars);
        foreach (var avatar in list)
        {
            // Heads go through CheckEventForceRetireHead instead.
            if (avatar.IsHead)
            {
                continue;       // 団長の場合、個別で起動する
            }
            if (!avatar.CanForceRetire)
            {
                // 強制引退できないアバター
                continue;
            }
            var sequence = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceForceRetire>(false, false);
            sequence.SetParameters(avatar);
        }
    }

    /// <summary>
    /// 団長が飢餓強制引退イベント
    /// </summary>
    /// <param name="head">チェック対象の団長</param>
    private void CheckEventForceRetireHead(AvatarModel head)
    {
        // Null when the filtered list held no head.
        if (head == null)
        {
            return;     // 団長がいない(無人船)
        }
        if (!head.CanForceRetire)
        {
            return;     // 団長が強制引退できない状態
        }
        var sequence = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceForceRetireHead>(false, false);
        sequence.SetParameters(head);
    }

    /// <summary>
    /// アバター存在チェック
    /// </summary>
    /// <param name="id"></param>
    /// <returns>現存するならtrue</returns>
    private bool AvatarExists(int id)
    {
        // Only Workers are searched, so an id that belongs to an unborn avatar or a non-worker
        // counts as missing.
        return SingletonBehaviour<AvatarManager>.Instance.Workers.Exists((AvatarModel a) => (a.id==id));
    }

    /// <summary>
    /// 赤ちゃんの成長、子供の成長、大人の成長が発火するイベント
    /// </summary>
    private void CheckEventRebuildAvatar()
    {

        // 新生児の誕生
        var newUnborns = new List<AvatarModel>(SingletonBehaviour<AvatarManager>.Instance.Unborns);
        // Each loop walks a copy of the manager's list, so RebuildAvatar changing that list
        // mid-loop cannot skip elements.
        foreach (var newUnborn in newUnborns)
        {
            if (!newUnborn.IsBorn)
            {
                continue; //まだ産まれてない
            }
            var message = Localization.Format("SimpleMessage.BornedAvatar", newUnborn.name);
            SingletonBehaviour<SimpleMessageNotifier>.Instance.AddWithAvatarCategory(newUnborn.id.Value, message);
            newUnborn.ShowedBorn = true;
            SingletonBehaviour<AvatarManager>.Instance.RebuildAvatar(newUnborn, false);
        }
        // 赤ちゃんの成長・子供の成長
        var unworkers = new List<AvatarModel>(SingletonBehaviour<AvatarManager>.Instance.Unworkers);
        foreach (var unworker in unworkers)
        {
            var rebuild = false;
            var isFirst = false;
            // A child that can begin work is rebuilt with isFirst false. Otherwise, a non-baby
            // that reached age 3 in this window is rebuilt with isFirst true.
            if (unworker.CanBeginWork)
            {
                // 子供は成長したのでAvatarを作り直す
                rebuild = true;
            }
            else
            {
                // CheckBecomeAge with 3 is true only in the one pass whose window holds birthday
                // plus three game years.
                if (unworker.IsBaby == false && CheckBecomeAge(unworker, 3))
                {
                    // 赤ちゃんが子供に成長したのでAvatarを作り直す
                    rebuild = true;
                    isFirst= true;
                }
            }

            if (rebuild)
            {
                SingletonBehaviour<AvatarManager>.Instance.RebuildAvatar(unworker, isFirst);
            }
        }
        // 大人の成長
        var workers = new List<AvatarModel>(SingletonBehaviour<AvatarManager>.Instance.Workers);
        foreach (var worker in workers)
        {
            if(!worker.IsAdult)
            {
                continue;
            }
            // Each adult is rebuilt once, in the pass whose window holds its 15th game year.
            if (!CheckBecomeAge(worker, 15))
            {
                continue;
            }
            SingletonBehaviour<AvatarManager>.Instance.RebuildAvatar(worker, false);
        }
    }
    /// <summary>
    /// 指定した年齢になったかどうかのチェック
    /// 第二引数のAgeは年齢を指定する(例:3)
    /// </summary>
    /// <param name="model">チェック対象のモデル</param>
    /// <param name="age">チェックしたい年齢</param>
    /// <returns></returns>
    private bool CheckBecomeAge(AvatarModel model, int age)
    {
        // Example: GameYear 60 and birthday t=1000 with age 3 give becameTime t=1180. With the
        // last pass at t=1170 and CheckNow t=1181 the result is true; the next pass starts from
        // t=1181, which is past 1180, and returns false.
        var becameTime = model.birthday.AddSeconds(age * Game.Config.GameYear);
        // The window is half-open: a threshold equal to the previous pass's start was already
        // counted in that pass, where it equalled CheckNow.
        if (lastCheckIntervalEventAt >= becameTime)
        {
            return false; //最後にチェックした時間が既に指定する年齢より後の時間
        }
        if (becameTime > CheckNow)
        {
            return false; //年齢になったのはこのチェックタイミングではない
        }

        return true;
    }
    #endregion

    #region 見つめる相手の通知のイベント
    //「見つめる相手からの通知を受け取りのみでチェックする」内で使用されるイベント
    /// <summary>
    /// 交際申込が届いたイベント
    /// </summary>
    /// <param name="models"></param>
    private void CheckEventMarriageOffer(List<ProposalModel> models, bool isFirstCheck)
    {
        // A null list returns before the achievement call.
        if(models == null)
        {
            return;
        }

        var count = 0;
        foreach (var model in models)
        {
            // Only pending received offers to an avatar that is still a worker are announced.
            if (model.IsReceived && model.Pending && AvatarExists(model.toAvatarId)) 
            {
                // 自分宛の提案
                var shown = ShowSimpleMessage(model);
                // On the first check, messages are still shown but not counted toward the
                // achievement.
                if(shown && !isFirstCheck)
                {
                    count++;
                }
            }
        }
        // Called on every pass, even when the count is zero.
        IngameController.Instance.Achieve(Model.MstAchievement.Categories.ReceiveProposal, count);
    }

    private bool ShowSimpleMessage(ProposalModel proposal)
    {
        // ShowedOffer makes each offer show its message only once.
        if (proposal.ShowedOffer)
        {
            // 表示したならもう表示しない
            return false;
        }
            
        // Non-null here because the caller has just checked AvatarExists with the same id against
        // the same Workers list.
        var toAvatar = SingletonBehaviour<AvatarManager>.Instance.Workers.Find(
            (a) => a.id == proposal.toAvatarId);
        var message = Localization.Format("SimpleMessage.MarriageOffer", toAvatar.name);
        SingletonBehaviour<SimpleMessageNotifier>.Instance.AddWithAvatarCategory(toAvatar.id.Value, message);
        proposal.ShowedOffer = true;
        return true;
    }

    /// <summary>
    /// 交際申込に対して保留の通知が来たかどうかのチェック
    /// </summary>
    /// <param name="models"></param>
    private void CheckIconRetry(List<ProposalModel> models)
    {
        if (models == null)
        {
            return;
        }
        if (noticeRetry != null)
        {
            // Recomputed on every pass, so the flag turns false once no such proposal remains.
            noticeRetry(models.Exists((m) => m.IsSent && m.Hesitant && AvatarExists(m.fromAvatarId)));
        }
    }
    /// <summary>
    /// 交際申込に対して拒絶の通知が来たかどうかのチェック
    /// </summary>
    /// <param name="models"></param>
    private void CheckIconReject(List<ProposalModel> models)
    {
        if (models == null)
        {
            return;
        }
        if (noticeReject != null)
        {
            // Same rule as the retry notice, but for rejected proposals.
            noticeReject(models.Exists((m) => m.IsSent && m.Rejected && AvatarExists(m.fromAvatarId)));
        }
    }
    #endregion
}
