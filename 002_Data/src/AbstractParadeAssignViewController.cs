/*
 * Drives a parade member assignment screen. It gathers candidates (passed-in members whose
 * IsMandatory matches the screen's flag, plus every available local worker), loads their avatars
 * to build a sort comparer, and lets the player toggle selections up to a seat limit. State is
 * shared through three lists: availableMembers in display order, selectedMembers holding the
 * current picks, and originalSelectedMembers holding the starting picks. The decide button is
 * enabled only while current and starting picks differ. On decide, the difference is split into
 * additions and removals and handed to the subclass's Assign. Subclasses also supply the detail
 * view and OB assignment, and may override comparer creation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniLinq;
using UniPromise;
using Model;

public abstract class AbstractParadeAssignViewController
{
    /// <summary> ViewController が管理する View </summary>
    protected ParadeAssignView view;

    /// <summary> 参加枠数 </summary>
    protected int maxAvailableAvatarCount;

    /// <summary> 編成対象のメンバー一覧 </summary>
    protected List<ParadeMemberModel> availableMembers = new List<ParadeMemberModel>();

    /// <summary> 選択中のメンバー一覧 </summary>
    protected List<ParadeMemberModel> selectedMembers = new List<ParadeMemberModel>();

    /// <summary> 選択前のメンバー </summary>
    protected List<ParadeMemberModel> originalSelectedMembers = new List<ParadeMemberModel>();

    /// <summary> 編成対象が必須かどうか </summary>
    protected bool isMandatory;

    /// <summary> 現在の貴族 </summary>
    protected ParadeNobleType currentNobleType;

    /// <summary> ソート機構 </summary>
    protected ParadeMemberComparer comparer;

    /// <summary> コンフリクト状態かどうか </summary>
    protected bool conflicted;

    /// <summary> コンフリクト状態かどうか </summary>
    public bool IsConflicted
    {
        // Set to true only by OnConflict; nothing here resets it.
        get { return conflicted; }
    }

    /// <summary> isPrince2 </summary>
    public bool isPrince2;

	/// <summary> Initialize </summary>
	protected void Initialize(
        ParadeAssignView view, bool isMandatory, bool isPrince2,
        int maxAvailableAvatarCount, ParadeNobleType currentNobleType, List<ParadeMemberModel> currentMembers)
    {
        // Fields are stored first because InitializeMembers reads isMandatory and the summary
        // label reads maxAvailableAvatarCount.
        this.view = view;
        this.isMandatory = isMandatory;
        this.isPrince2 = isPrince2;
        this.maxAvailableAvatarCount = maxAvailableAvatarCount;
        this.currentNobleType = currentNobleType;

        // メンバー初期化
        InitializeMembers(currentMembers);

        // Starts in member-count form; FriendParadeAssignViewController switches it to
        // seat-availability form afterwards.
        InitializeSummaryLabel(false);

        // Selection equals the original at this point, so there is nothing to decide yet;
        // UpdateDecideButton re-evaluates after loading and after each selection.
        view.DecideButton.isEnabled = false;
        view.OnDecide = OnDecide;
        view.OnSort = OnChangeSort;
        view.OnOb = OnOb;

        // Hidden until a comparer exists, which only happens once the avatars have loaded.
        view.ComparerLabel.gameObject.SetActive(false);
        view.CurrentNobleIcon.Initialize(currentNobleType);

        if (availableMembers.Count > 0)
        {
            // Butlers are skipped, so the comparer only receives non-butler avatars.
            var avatarPromises = availableMembers
                                     .Where(p => p.IsButler == false) /* 執事を除く */
                                     .Select(p => p.Avatar)
                                     .ToList();
            view.Loading = true;
            // アバター取りすぎ対策としてComparer初期化に必要な情報しか持ってこない
            Promises.AllDone(avatarPromises)
                    .Select(avatars => new List<AvatarModel>(avatars))
                    .Done(avatars =>
			{
				comparer = CreateParadeMemberComparer(currentNobleType, EvtParade.Current.receptions, avatars);

				// ソートを初期化する時点で設定済みのメンバーは固定とする
				SortAvailableMembers();
				view.ComparerLabel.gameObject.SetActive(true);
				view.ComparerLabel.Initialize(comparer);
				view.Loading = false;
				UpdateDecideButton();
				UpdateOBButton();

				// The scroll view is built only after the comparer is set and the list is sorted,
				// so InitForItemAtIndex sees a non-null comparer and the final order.
				view.InitializeScrollView(availableMembers.Count, InitForItemAtIndex);
			}).AddTo(view);
        }
        else
        {
            // With no candidates no comparer is created, and the decide button stays disabled.
            view.Nothing = true;
            UpdateOBButton();
        }

        view.FriendUserLabel.IsActive = false;
    }

    /// <summary> 子クラス用の編成画面用“メンバー”並び順オブジェクト生成メソッド </summary>
    protected virtual ParadeMemberComparer CreateParadeMemberComparer(ParadeNobleType currentNobleType, List<EvtParadeReception> sourceReceptions, List<AvatarModel> avatars)
    {
        // Receptions are kept only for the player's rank category, with a fallback: with
        // categories {1,2,3} and a player category of 5 nothing matches, so every reception of
        // category 3 is used.
        var userMstRank = IngameController.Instance.User.Rank;
        var receptions = sourceReceptions.Where(r => r.rankCategory == userMstRank.Category).ToList();
        if (!receptions.Any())
        { // プレイヤーランクとの応対が取得できなかったら最高ランクに合わせる
            var maxRankCategory = EvtParade.Current.receptions.Select(r => r.rankCategory).Max();
            receptions = EvtParade.Current.receptions.Where(r => r.rankCategory == maxRankCategory).ToList();
        }

        return new ParadeMemberComparer(currentNobleType, receptions, avatars);
    }

    /// <summary> OBリストを初期化する </summary>
    void InitializeMembers(List<ParadeMemberModel> members)
    {
        //以前からの選択済み、必須
        members.FindAll(p => p.IsMandatory == isMandatory).ForEach(member =>
        {
            // Matching members count as already chosen, so they start both selected and original.
            // They are added to the candidate list ahead of the local workers.
            selectedMembers.Add(member);
            originalSelectedMembers.Add(member);
            availableMembers.Add(member);
        });

        // 自城の編成可能なアバター
        AvatarManager.Instance.Workers.FindAll(a => a.IsAvailable).ForEach(avatar =>
        {
            // Each available worker is wrapped as a new local member with zero manneri, and its
            // ordinality follows the screen's mandatory flag.
            var m = new ParadeMemberModel(new Data.ParadeMember
            {
                avatarId = avatar.id,
                ordinality = (isMandatory) ? ParadeMemberModel.Ordinality.Mandatory : ParadeMemberModel.Ordinality.Optional,
                origin = ParadeMemberModel.Origin.Local,
                manneri = 0,
            });

            availableMembers.Add(m);
        });
    }
	/// <summary> ラベル初期化 </summary>
	protected void InitializeSummaryLabel(bool isAvailabilityType)
	{
		// true shows free seats against the limit; false shows the member count together with the
		// mandatory flag.
		if (isAvailabilityType)
		{
			view.InitializeSummaryAsSeatAvailability(selectedMembers.Count, maxAvailableAvatarCount);
		}
		else
		{
			view.InitializeSummaryAsMember(isMandatory, selectedMembers.Count, maxAvailableAvatarCount);
		}
	}


    /// <summary> リストを並び変える </summary>
    void SortAvailableMembers()
    {
        // Sort first, then move manneri members to the end while keeping their relative order:
        // sorted [A,B,C,D] with B and C in manneri becomes [A,D,B,C].
        availableMembers.Sort(comparer);

        // マンネリ持ちを最下段に移動させる
        List<ParadeMemberModel> manneriedMembers = new List<ParadeMemberModel>();
        foreach (var member in availableMembers)
        {
            // 執事、他サーバーのアバター、以前の配備枠に含まれるアバターは
            // マンネリの有無に関わらず通常の配備枠に含める
            if (
                member.IsButler == true ||
                member.IsForeign == true ||
                originalSelectedMembers.Contains(member) == true
            )
            {
                continue;
            }

            // This relies on AvatarId having a value for every member that is neither a butler nor
            // foreign.
            var manneri = Game.User.ParadeBundle.FindOrCreateManneri(member.AvatarId.Value);
            if (manneri.IsManneri == true)
            {
                manneriedMembers.Add(member);
            }
        }

        // Moves are collected first and applied afterwards, because changing the list while
        // enumerating it would throw.
        foreach (var manneriedMember in manneriedMembers)
        {
            availableMembers.Remove(manneriedMember);
            availableMembers.Add(manneriedMember);
        }
    }

    /// <summary> リストのアイテムを初期化する </summary>
    void InitForItemAtIndex(int index, ParadeAssignItem item)
    {
        var member = availableMembers[index];
        // Both flags are recomputed from the shared lists each time an item is bound, so a refresh
        // reflects changes made elsewhere.
        var original = originalSelectedMembers.Exists(a => a == member);
        var selected = selectedMembers.Contains(member);
        item.Initialize(member, comparer, original, selected, OnSelect, OnDetail);
    }

    /// <summary> 選択時 </summary>
    void OnSelect(ParadeAssignItem item)
    {
        // SelectAction returns true only when the member was newly added, so the item's selection
        // mirrors membership in selectedMembers.
        item.Selection = SelectAction(item.Member, item.transform.position);
        view.UpdateCurrentAvatarCount(selectedMembers.Count);
        UpdateDecideButton();
    }

    /// <summary> マンネリ減少ウィンドウを開く </summary>
    void ShowReduceManneri(ParadeMemberModel member)
    {
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<ParadeManneriReduceWindow>();
        // The window receives UpdateItems to refresh the list and OnConflict for server conflicts;
        // the member is not added to the selection here.
        window.Initialize(member, UpdateItems, OnConflict);
    }

    /// <summary> マンネリ持ちかどうか </summary>
    bool IsAvatarManneri(ParadeMemberModel member)
    {
        // Butlers never count as manneri. Original members are matched by Id here, while
        // SortAvailableMembers matches them with Contains.
        if (member.IsButler == true)
        {
            return false;
        }

        // 以前の配備済みなら
        if (originalSelectedMembers.Exists(p => p.Id == member.Id))
        {
            return false;
        }

        // マンネリ持ち
        var manneri = Game.User.ParadeBundle.FindOrCreateManneri(member.AvatarId.Value);
        if (manneri.IsManneri == true)
        {
            return true;
        }

        return false;
    }


    /// <summary> 詳細展開 </summary>
    protected void AvatarDetailWindowInitialize(ParadeAssignItem item, MstRank mstRank, bool isSeatAvailabilityLabelType)
    {

		// The detail window receives the same list instances and SelectAction, so selections made
		// there change this controller's state; the list, count and decide button are refreshed
		// when it disappears.
		var parameter = new ParadeAssignDetailWindowParameter(
            isMandatory, maxAvailableAvatarCount, isPrince2, mstRank, item.Member, comparer,
            availableMembers, originalSelectedMembers, selectedMembers, SelectAction, isSeatAvailabilityLabelType);

        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<ParadeAssignAvatarDetailWindow>();
        window.Initialize(parameter);
        window.OnDisappeared = () =>
        {
            UpdateItems();
            view.UpdateCurrentAvatarCount(selectedMembers.Count);
            UpdateDecideButton();
        };

    }

    /// <summary> 選択処理 </summary>
    bool SelectAction(ParadeMemberModel member, Vector3 messagePosition)
    {
        // Toggle: removing always succeeds and returns false, meaning the member is not selected
        // now.
        if (selectedMembers.Contains(member) == true)
        {
            // 選択中のアバターの場合は除外して終了
            selectedMembers.Remove(member);

            return false;
        }
        else
        {
            // The limit is checked before manneri: with a limit of 3 and 3 selected, even a
            // manneri member only gets the popup.
            if (selectedMembers.Count >= maxAvailableAvatarCount)
            {
                // 配備できる最大数に達している場合は追加できない
                SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessageOnUI(
                    Localization.Get("ParadeAssignView.MaxMember"),messagePosition);

                return false;
            }
            else
            {
                // マンネリ持ちの場合
                if (IsAvatarManneri(member) == true)
                {
                    // A manneri member is not selected; the reduction window opens instead.
                    ShowReduceManneri(member);
                    return false;
                }
                // 選択して終了
                selectedMembers.Add(member);
                return true;
            }
        }
    }

    /// <summary> 決定可能の更新 </summary>
    protected virtual void UpdateDecideButton()
    {
        view.DecideButton.isEnabled = HasDifferences;
    }

    /// <summary> OBボタンの更新 </summary>
    void UpdateOBButton()
    {
        // Based on the original members, not the current picks: with a limit of 5 and 5 originals
        // the OB button is disabled.
        view.ObButton.isEnabled = (originalSelectedMembers.Count < maxAvailableAvatarCount);
    }

    /// <summary> 違いがあるか </summary>
    bool HasDifferences
    {
        get
        {
            // Symmetric difference. Original {A,B} and selected {B,C} give union {A,B,C},
            // intersect {B} and differences {A,C}, so the result is true. Selecting A again and
            // dropping C yields no differences.
            var union = originalSelectedMembers.Union(selectedMembers);
            var intersect = originalSelectedMembers.Intersect(selectedMembers);

            var differences = union.Except(intersect).ToList();

            return differences.Count > 0;
        }
    }

    /// <summary> アイテムの更新 </summary>
    void UpdateItems()
    {
        view.ScrollView.UpdateCurrentItems();
    }

    /// <summary> 決定 </summary>
    void OnDecide()
    {

        // add/remove
        var addMembers = selectedMembers.Except(originalSelectedMembers).ToList();
        // Continuing the example: addMembers is {C} and removeMembers is {A}.
        var removeMembers = originalSelectedMembers.Except(selectedMembers).ToList();

        Assign(addMembers, removeMembers);
    }

    /// <summary> ソート変更 </summary>
    void OnChangeSort()
    {
        // The window starts from the current comparer; a decided comparer replaces it, then the
        // list is re-sorted and the scroll view reloaded at the same count.
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<ParadeAssignSortWindow>();
        window.Initialize(comparer,isPrince2);
        window.OnDecide = newComparer =>
        {
            this.comparer = newComparer;

            view.ComparerLabel.Initialize(this.comparer);

            SortAvailableMembers();
            view.ScrollView.Reload(availableMembers.Count);
        };
    }

    /// <summary> 配備する </summary>
    protected abstract void Assign(List<ParadeMemberModel> addMembers, List<ParadeMemberModel> removeMembers);

    /// <summary> 詳細を見る </summary>
    protected abstract void OnDetail(ParadeAssignItem iteml);

    /// <summary> OB編成 </summary>
    protected abstract void AssignOb();

    /// <summary> OB編成 </summary>
    void OnOb()
    {
        AssignOb();
    }

    /// <summary> OB編成演出 </summary>
    protected Promise<Unit> ShowObCutin(ParadeMemberModel member)
    {
        // Resolves only when the cut-in window closes, which lets the caller navigate away after
        // the animation.
        var promise = new Deferred<Unit>();

        // The avatar is loaded under a transparent UI lock before the cut-in window opens.
        member.Avatar.WithLock(UIManager.LockType.Transparent)
              .Done(avatar =>
		{
			var window = SingletonBehaviour<UIManager>.Instance.PresentUI<CutinAvatarWindow>("CutinOb");
			window.Initialize(CutinType.AssignOB, avatar);
			window.onWindowClose = () =>
			{
				promise.Resolve(Unit.Default);
			};
		}).AddTo(view);

        return promise;
    }

    /// <summary> OB削除確認 </summary>
    protected Promise<Unit> ShowRemoveObConfirm()
    {
        var promise = new Deferred<Unit>();

        var window = AttentionConfirmWindow.GenerateYesNo(
            Localization.Get("ParadeAssignView.RemoveOb.Message"),
            Localization.Get("ParadeAssignView.RemoveOb.SubMessage"),
            "AttentionSmallConfirmWindow"
         );
        window.onOK = confirm => promise.Resolve(Unit.Default);
        // On cancel the promise is disposed rather than resolved, so steps chained after it do not
        // run.
        window.onCancel = confirm => promise.Dispose();

        return promise;
    }

    /// <summary> コンフリクトを通知 </summary>
    protected void OnConflict(string message)
    {
        // The flag is set before the message window opens; when it closes, the screen steps back
        // if the event is active and closes the base UI otherwise.
        conflicted = true;

        var window = ConfirmWindow.GenerateOK(message);
        window.OnDisappeared = () =>
        {
            if (EvtParade.Current.IsActive)
            {
                view.navigation.Back();
            }
            else
            {
                view.navigation.BaseUI.Close();
            }
        };
    }
}
