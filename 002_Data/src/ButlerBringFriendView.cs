/*
 * Shows the player's own avatar on the left and a sorted list of candidate partners on the right,
 * and runs the proposal flow for those candidates. Initialize reorders the candidates and Open
 * builds the list from them, so Initialize has to come first. Picking a candidate opens a
 * confirmation window, then a ring window, and then sends the proposal request. On success a
 * marriage cut-in sequence plays and closes the navigation. On a conflict the proposals are
 * reloaded, and a message is shown that can lead into the accepted-proposal event. selectedAvatar
 * and selectedAvatarIndex carry the chosen candidate through these callbacks and are cleared on
 * cancel or finish.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;


public class ButlerBringFriendView : BaseUI
{
    private AvatarModel myAvatar;
    private List<FianceAvatarModel> fianceAvatars;
    /// <summary>
    /// Gets both buttons of every list item, so ItemButtonOff can disable the whole list once a
    /// proposal has succeeded.
    /// </summary>
    private List<UIButton> itemButtonList = new List<UIButton>();
    private FianceAvatarModel selectedAvatar;
    private int selectedAvatarIndex;

    [SerializeField] private UIAvatarView avatarView;
    [SerializeField] private GameObject familyHeadIcon;
    [SerializeField] private GameObject konkatuIcon;
    [SerializeField] private UIAvatarNameView avatarNameView;

    [SerializeField] private Prefab bringFriendItemPrefab;
    [SerializeField] private UIGrid contentsGrid;
    [SerializeField] private UIScrollView scrollView;

    [SerializeField] private UILabel myHouseCapacity;

    private ProposeApproachWindow approachWindow;
    private ButlerBringFriendSelectRingWindow ringWindow;

    // 結婚申請をしたかどうか
    // 申請した場合はウィンドウを閉じる
    private bool isPropose = false;
    public bool IsPropose
    {
        get { return isPropose; }
    }

    public override void Open(bool animation)
    {
        base.Open(animation);

        RefreshView();
    }

    public void Initialize(AvatarModel avatar, List<FianceAvatarModel> fianceAvatars)
    {
        myAvatar = avatar;
        this.fianceAvatars = fianceAvatars;

        SortAvatarModels();
    }

    /// <summary>
    /// Orders the list as: newcomers first, then dreamboat candidates, then everyone else by
    /// ascending relationship. Both front groups keep their original relative order because they
    /// are copied out before the sort. For example, with a newcomer N, a dreamboat D and two others
    /// X and Y, the result is N, D, then X and Y in relationship order. A dreamboat who is also a
    /// newcomer ends up in the newcomer group, because newcomers are pulled out last.
    /// </summary>
    private void SortAvatarModels()
    {
        var npcOrCollabAvatarModels = fianceAvatars.FindAll(_ =>
            _.relationship == NpcAvatarModel.Relationship.dreamboat);
        var newcomerAvatarModels = fianceAvatars.FindAll(_ => _.IsNewComer);

        // 運命度順にソート
        fianceAvatars.Sort((a, b) => a.relationship.CompareTo(b.relationship));

        for (int i = 0; i < npcOrCollabAvatarModels.Count; i++)
        {
            fianceAvatars.Remove(npcOrCollabAvatarModels[i]);
        }

        npcOrCollabAvatarModels.AddRange(fianceAvatars);

        for (int i = 0; i < newcomerAvatarModels.Count; i++)
        {
            npcOrCollabAvatarModels.Remove(newcomerAvatarModels[i]);
        }

        // The list built here replaces the field, so the order shown and the indices given to
        // items and to the detail view all follow it.
        newcomerAvatarModels.AddRange(npcOrCollabAvatarModels);

        fianceAvatars = newcomerAvatarModels;
    }

    private void RefreshView()
    {
        // Clears the old items first, because RightContentsSet instantiates a fresh item for every
        // candidate.
        Util.DeleteAllChildren(contentsGrid.transform);

        UpdateView();
    }

    private void UpdateView()
    {
        RightContentsSet();
        LeftContentsSet();
    }

    private void RightContentsSet()
    {
        for (int i = 0; i < fianceAvatars.Count; i++)
        {
            var avaterModel = fianceAvatars[i];

            var item = Util.InstantiateTo<ButlerBringFriendItem>(contentsGrid.gameObject, bringFriendItemPrefab);
            // The zero-padded prefix makes the object names sort in list order, for example index
            // 7 gives "0007" followed by the prefab name.
            item.name = i.ToString("D4") + item.gameObject.name;

            // The index passed here comes back through onProposal as the list number, and the
            // tutorial sequence later uses it.
            item.Initialize(avaterModel, i);
            item.onProposal = OnProposal;
            item.onDetailButton = OnDetail;
            item.onPreviewDefaultCostume = OnPreviewDefaultCostume;

            itemButtonList.Add(item.ProposalButton);
            itemButtonList.Add(item.DetailButton);
        }

        // Asks the grid to lay out the new children, then resets the scroll view to its starting
        // position.
        contentsGrid.repositionNow = true;
        scrollView.ResetPosition();
    }

    private void LeftContentsSet()
    {
        avatarView.Load(myAvatar, null);
        avatarView.Flip = true;

        avatarNameView.Initialize(myAvatar);

        familyHeadIcon.SetActive(myAvatar.IsHead);
        konkatuIcon.SetActive(myAvatar.MarriageActivity);

        UpdateCapacityLabel();
    }

    private void UpdateCapacityLabel()
    {
        var avatarCount = SingletonBehaviour<AvatarManager>.Instance.Workers.Count;
        var capacity = SingletonBehaviour<FacilityManager>.Instance.MyHouse.Model.Capacity;

        // When the house is expanded, the "full" check uses base plus bonus capacity, but the
        // label shows the two values separately. For example, with capacity 10 and a bonus of 5,
        // 15 workers switches the count to the full format.
        if (Game.User.IsHouseExpanded)
        {
            var bonusHouseCapacity = Game.Mst.Config.HouseBonusExpansion.amount;

            var totalCapacity = capacity + bonusHouseCapacity;

            var avatarCountText = avatarCount >= totalCapacity ? Localization.Format("ButlerBringFriendView.MyHouseFullCount", avatarCount) : avatarCount.ToString();
            myHouseCapacity.text = Localization.Format("ButlerBringFriendView.MyHouseExpandedCount", avatarCountText, capacity, bonusHouseCapacity);
        }
        else
        {
            var avatarCountText = avatarCount >= capacity ? Localization.Format("ButlerBringFriendView.MyHouseFullCount", avatarCount) : avatarCount.ToString();
            myHouseCapacity.text = Localization.Format("ButlerBringFriendView.MyHouseCount", avatarCountText, capacity);
        }
    }

    private void PlayExpandAnimation()
    {
        // Both components are optional on the label, so each one is null-checked before use; the
        // label text is refreshed afterwards either way.
        var effect = myHouseCapacity.GetComponent<Effect>();
        var animator = myHouseCapacity.GetComponent<Animator>();

        if (effect != null)
        {
            effect.Show();
        }

        if (animator != null)
        {
            animator.enabled = true;
        }

        UpdateCapacityLabel();
    }

    /// <summary>
    /// プロポーズ
    /// </summary>
    private void OnProposal(FianceAvatarModel model, int num)
    {
        // ファイアンセのアバターモデル、リスト番号
        selectedAvatar = model;
        selectedAvatarIndex = num;

        // The confirmation window is presented only while no window reference is held in
        // approachWindow.
        if (approachWindow == null)
        {
            approachWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<ProposeApproachWindow>("AvatarListProposeWindow", null);
            approachWindow.Initialize(myAvatar, selectedAvatar);
            approachWindow.SetProposeView();

            // プロポーズ確認ウィンドウでYESを押したときの処理を登録
            approachWindow.onOK = OnProposalConfirmed;

            // プロポーズ確認ウィンドウでNOを押したときの処理を登録
            approachWindow.onCancel = (m) =>
            {
                // 覚えていた情報をクリアしておかないと次に開いたとき影響を受けてしまう
                selectedAvatar = null;
                selectedAvatarIndex = 0;
            };
        }
    }

    /// <summary>
    /// プロポーズ確認ウィンドウでYESを押したとき
    /// </summary>
    private void OnProposalConfirmed(AvatarModel avatarModel)
    {
        // The ring window is presented and wired only while ringWindow holds no reference.
        if (ringWindow == null)
        {
            ringWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<ButlerBringFriendSelectRingWindow>();
            ringWindow.onRing = OnRingSelected;   // リングを選択したときに呼び出す関数を渡す
        }
    }

    /// <summary>
    /// リング選択サブウィンドウでリングを選択したとき
    /// </summary>
    private void OnRingSelected()
    {
        // The transparent lock blocks input while the proposal request runs. On success, the
        // marked flag is set before the cut-in starts.
        Api.AvatarFianceApi.Propose(selectedAvatar)
            .WithLock(UIManager.LockType.Transparent).Done(_ =>
            {
                // プロポーズ成立
                isPropose = true;
                OnMarryRequestSuccsess(_);
            }).Conflict(msg =>
            {
                // A normal lock covers the proposal reload and is released inside its callback.
                SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Normal);

                // プロポーズ成立しなかった場合はここに来る
                // モデルをリロードしてみて、相手からのプロポーズが承諾されているか確認できる
                SingletonBehaviour<AvatarEventChecker>.Instance.ReloadProposal(collection =>
                {
                    SingletonBehaviour<UIManager>.Instance.Unlock();

                    var conflictShown = false;

                    // 承諾されていたら、返答イベントを表示
                    foreach (var tmpModel in collection)
                    {
                        // Copies the loop variable so that each callback captures its own
                        // proposal.
                        var reloadedModel = tmpModel;

                        // Only proposals sent from this player's avatar that are already accepted
                        // get the callback that leads into the response event.
                        if (reloadedModel.fromAvatarId == myAvatar.id.Value
                                && reloadedModel.state == ProposalModel.State.Accepted)
                        {
                            Action callback = () =>
                            {
                                if (navigation != null)
                                {
                                    navigation.BaseUI.Close();
                                }

                                OnMarryRequestSuccsess(myAvatar, reloadedModel);
                            };

                            conflictShown = true;
                            OnMarryRequestConflict(msg, callback);
                        }
                    }

                    // If no accepted proposal was found, the conflict message is shown with no
                    // follow-up action.
                    if (!conflictShown)
                    {
                        OnMarryRequestConflict(msg);
                    }
                });
            });
    }

    /// <summary>
    /// 結婚申請成功時の演出
    /// </summary>
    void OnMarryRequestSuccsess(AvatarModel spouse)
    {
        // The tutorial sequence takes the list index, while the normal sequence takes the
        // candidate's marriage rank points. Both end in OnMarriageCutinFinish.
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial)
        {
            var seq = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceTutorialMarriageSuccess>(false, false);
            seq.Initialize(myAvatar, spouse, selectedAvatarIndex);
            seq.onSequenceFinish = OnMarriageCutinFinish;
        }
        else
        {
            var seq = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceMarriageSuccess>(false, false);
            seq.Initialize(myAvatar, spouse, selectedAvatar.MarriageRankPoint());
            seq.onSequenceFinish = OnMarriageCutinFinish;
        }

        SingletonBehaviour<SequenceManager>.Instance.StartSequence();

        // Disables the list buttons so that no second proposal can start while the cut-in plays.
        ItemButtonOff();
    }

    /// <summary>
    /// 結婚報告並びに結婚おめでとうの返答イベント表示
    /// </summary>
    void OnMarryRequestSuccsess(AvatarModel fromAvatar, ProposalModel proposal)
    {
        // Leaves the display of the response event to AvatarEventChecker.CheckProposalEvent,
        // passing false.
        SingletonBehaviour<AvatarEventChecker>.Instance.CheckProposalEvent(false);
    }

    /// <summary>
    /// 結婚失敗時の演出
    /// </summary>
    void OnMarryRequestFail(FianceAvatarModel newAvatar)
    {
        var seq = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceMarriageFail>(false, false);
        seq.Initialize(myAvatar, newAvatar, null);
        seq.onSequenceFinish = () => OnMarriageCutinFinish();

        SingletonBehaviour<SequenceManager>.Instance.StartSequence();

        ItemButtonOff();
    }

    /// <summary>
    /// 結婚申請でステータスコード409が返ってきたとき
    /// </summary>
    void OnMarryRequestConflict(string message, Action callback = null)
    {
        // ステータスコード409のメッセージ
        AvatarConfirmWindow w = AvatarConfirmWindow.GenerateOKAsButler(message);
        // On OK, the optional follow-up runs first, and then the navigation's base UI is closed.
        w.onOK = (d) =>
        {
            if (callback != null)
            {
                callback();
            }

            navigation.BaseUI.Close();
        };
    }

    // 操作を終了する（ウィンドウを閉じる）
    private void OnMarriageCutinFinish()
    {
        // ここで覚えていた情報をクリアしておかないと次に開いたとき影響を受けてしまう
        selectedAvatar = null;
        selectedAvatarIndex = 0;
        navigation.BaseUI.Close();
    }

    private void OnDetail(int index)
    {
        AvatarWidgetView ui = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarWidgetView>();

        // The collection follows the same order as the list, so index points at the clicked
        // candidate. Proposing from the detail view passes the avatar the widget hands back
        // together with this index.
        ui.Initialize(
                new AvatarCollection(fianceAvatars.Select(a => (AvatarModel)a)),
                index,
                Localization.Get("ProposeApproachWindow.Propose.OK"),
                (avatar) => OnProposal((FianceAvatarModel)avatar, index));

        ui.AbilityWidget.ClarifyingAvatar = myAvatar;
        navigation.BaseUI.AddChild(ui, true);
        navigation.PushUI(ui, true);
    }
    private void OnPreviewDefaultCostume(FianceAvatarModel model)
    {
        AvatarDefaultCostumeWindow wnd = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarDefaultCostumeWindow>();
        wnd.Initialize(model, Theme);
    }

    void ItemButtonOff()
    {
        if (itemButtonList.Count <= 0)
            return;

        foreach (var button in itemButtonList)
        {
            // Null-checked because an item button may already have been destroyed by RefreshView.
            if (button != null)
                button.isEnabled = false;
        }
    }
}
