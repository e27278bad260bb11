/*
 * Lists the worker avatars at the church and lets the player act on each one's marriage proposal.
 * Open calls RefreshView, which clears the grid, shows a loading icon and stores the sent
 * proposals; after an event check, UpdateView builds one row per avatar according to its proposal
 * state. Row buttons open windows or send proposal requests, and most successes run RefreshView
 * and then UpdateView again. ChangePending and ChangeRejected instead swap a single row in place.
 * sentModels and contentList are the shared state, and FindProposal returns null while a reload is
 * pending.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;


public class ChurchView : BaseUI
{
	#region prefabs

	[SerializeField]
	UIGrid contentsGrid;

	[SerializeField]
	UILabel proposalCountLabel;

	[SerializeField]
	GameObject loadingIcon;

	[SerializeField]
	Prefab approachingPrefab;

	[SerializeField]
	Prefab doArrangedMarriagePrefab;

	[SerializeField]
	Prefab extendInventoryPrefab;

	[SerializeField]
	Prefab heartBrokenPrefab;

	#endregion

	/// <summary>
	/// Holds the sent proposals from the last reload and is null during a reload, so
	/// GetProposalCount returns 0 then.
	/// </summary>
	List<ProposalModel> sentModels;

	FacilityModel facility;

	/// <summary>
	/// While this is set, OnArrangedMarriageButton ignores taps; Unity's null comparison treats a
	/// destroyed view as null.
	/// </summary>
	ChurchListView churchListView;

	AvatarWidgetView detailView;

	/// <summary>
	/// Holds rows in creation order; RefreshView clears it together with the grid, and FindContent
	/// searches it.
	/// </summary>
	List<ChurchContentBase> contentList = new List<ChurchContentBase>();

	/// <summary>
	/// facility is assigned before the reload callback can run, because UpdateView reads its
	/// Capacity.
	/// </summary>
	public override void Open(bool animation)
	{
		base.Open(animation);
		facility = Game.User.Facilities.Church;
		RefreshView(() => OpenProccess());
	}

	void OpenProccess()
	{
		// Rows are built only after the event check finishes, and only if AlreadyDestroyed reports
		// false.
		SingletonBehaviour<AvatarEventChecker>.Instance.CheckAllEvent(false, true, delegate
		{
			if (!AlreadyDestroyed())
			{
				UpdateView();
			}
		});
	}

	void RefreshView(Action onSuccess = null)
	{
		// Old rows and the count label are reset first so stale entries never show during the
		// reload.
		Util.DeleteAllChildren(contentsGrid.transform);
		proposalCountLabel.text = Localization.Get("ChurchView.ProposalCount.None");
		sentModels = null;
		contentList.Clear();

		LoadingIcon.InstantiateTo(
			loadingIcon, false, LoadingIcon.Type.Default);

		// Only the Sent list is kept, and onSuccess is skipped if the view was destroyed while
		// waiting.
		SingletonBehaviour<AvatarEventChecker>.Instance.ReloadProposal(delegate (ProposalCollection proposalCollection)
		{
			if (!AlreadyDestroyed())
			{
				sentModels = proposalCollection.Sent;
				if (onSuccess != null)
					onSuccess();
			}
		});
	}

	void UpdateView()
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null.
		if (this == null)
			// Destroyされてるケース。作ったviewを閉じるのが早いとか…
			return;

		Util.DeleteAllChildren(loadingIcon.transform);

		// Only sent arranged proposals use up capacity. For example, 3 such proposals with
		// capacity 3 leave no slot, so avatars without a proposal get the extend-inventory row.
		int proposalMarriageCount = GetProposalCount();
		int capacity = facility.Capacity;
		bool isInventoryEmpty = (proposalMarriageCount < capacity);
		int num = 0;

		// 未婚のアバター
		var avatarCollection = SingletonBehaviour<AvatarManager>.Instance.Workers;
		avatarCollection.SortBirthday(true);
		avatarCollection.HeadToFirst();
		foreach (var avatarModel in avatarCollection)
		{
			// Voyaging avatars get no row but still advance num, so num is a position in the
			// sorted worker list, not a row count.
			if (!avatarModel.IsVoyaging)
			{
				// An existing proposal, rejected or not, decides the row before CanMarry is
				// checked.
				var proposalModel = FindProposal(avatarModel);
				if (proposalModel != null)
				{
					if (proposalModel.Rejected)
					{
						// 破局済み
						AddHeartBroken(avatarModel, num);
					}
					else
					{
						// 婚約中
						AddApproaching(avatarModel, proposalModel, num);
					}
				}
				else
				{
					// Here continue skips the ++num below. With workers A voyaging, B unable to
					// marry and C, C gets num 1.
					if (!avatarModel.CanMarry)
						continue;

					if (isInventoryEmpty)
						// 結婚相手探し中
						AddDoArrangedMarriage(avatarModel, num);
					else
						// 家が空いていないで結婚できない
						AddExtendInventory(avatarModel, num);
				}
			}
			++num;
		}

		// The grid is asked to reposition once after all rows are added.
		contentsGrid.repositionNow = true;
		proposalCountLabel.text = Localization.Format("ChurchView.ProposalCount", proposalMarriageCount, capacity);
	}

	void AddApproaching(AvatarModel avatar, ProposalModel proposal, int num)
	{
		var content = CreateContent<ChurchApproaching>(approachingPrefab, num);
		content.Initialize(num, avatar, proposal);
		content.onApproachingButton = OnApproachingButton;
	}

	void AddHeartBroken(AvatarModel avatar, int num)
	{
		var heartBroken = CreateContent<ChurchNotApproach>(heartBrokenPrefab, num);
		heartBroken.Initialize(num, avatar);
		heartBroken.onHeartBrokenButton = OnHeartBrokenButton;
	}
	
	void AddDoArrangedMarriage(AvatarModel avatar, int num)
	{
		var content = CreateContent<ChurchNotApproach>(doArrangedMarriagePrefab, num);
		content.Initialize(num, avatar);
		content.onArrangedMarriageButton = OnArrangedMarriageButton;
	}

	void AddExtendInventory(AvatarModel avatar, int num)
	{
		var content = CreateContent<ChurchNotApproach>(extendInventoryPrefab, num);
		// Passes the expansion cost for display, or null, which shows a dash, once no expansion
		// remains.
		content.Initialize(num, avatar, GetRequireExtendCrystal());
		content.onExtendInventoryButton = OnExtendInventoryButton;
	}

	void OnApproachingButton(ChurchContentBase component, AvatarModel avatar)
	{
		// Reads the current proposal from sentModels by avatar id at tap time.
		var proposal = FindProposal(avatar);
		// An invalid proposal only shows a notice, and closing the notice reloads and rebuilds the
		// list.
		if (proposal.IsInvalid)
		{
			// 結婚の申込みが無効になっていた。
			var confirm = ConfirmWindow.GenerateOK(Localization.Get("ChurchView.Approaching.Invalid"));
			confirm.OnDisappeared = delegate
			{
				RefreshView(delegate
				{
					UpdateView();
				});
			};
			return;
		}

		// This window opens inside the tutorial callback, so it appears after that step; OK leads
		// to SelectRing and cancel leads to ConfirmGiveUp.
		if (proposal.Hesitant)
		{
			// 申し込み承諾したけど、相手は迷ってる。
			// -> 指輪を選ぶモード
			SingletonBehaviour<TutorialManager>.Instance.Insert(
				SupplementalTutorialModel.Categories.AvatarAgonied,
				delegate
				{
					var window = SingletonBehaviour<UIManager>.Instance
						.PresentUI<ProposeApproachWindow>("ChurchProposeWindow");
					window.Initialize(avatar, proposal.toAvatar);
					window.SetAgonyView();
					window.onOK = SelectRing;
					window.onCancel = ConfirmGiveUp;
					window.onDetail = () => OnApproachDetail(proposal.toAvatar);
				},
				true);
		}
		else
		{
			// 迷っていない場合は、キャンセルモード
			var window = SingletonBehaviour<UIManager>.Instance.PresentUI<ProposeApproachWindow>("ChurchProposeWindow");
			window.Initialize(avatar, proposal.toAvatar);
			window.SetArrangeView();
			window.SetCancelView(proposal);
			// In this mode OK leads to ConfirmCancel, which offers a paid cancel or one with a
			// charm penalty.
			window.onOK = ConfirmCancel;
			window.onDetail = () => OnApproachDetail(proposal.toAvatar);
		}
	}

	void OnArrangedMarriageButton(ChurchContentBase component, AvatarModel avatar)
	{
		// ボタンが複数回押されないようにする
		if (churchListView != null)
			return;

		// The check comes before the list view is created, so a full inventory leaves
		// churchListView unset.
		if (SingletonBehaviour<AvatarManager>.Instance.IsCapacityOver)
		{
			// アバター所持数がキャパ越えしているので、誘えない。
			string comment = Localization.Get("ChurchView.InventoryMaxAvatarComment");
			string btnText = Localization.Get("ChurchView.InventoryMaxTextComment");
			var window = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("ChurchAvatarRejectWindow");
			window.Initialize(avatar, comment, btnText, AnimationRequest.Avatar.Hate(null));
			return;
		}

		churchListView = SingletonBehaviour<UIManager>.Instance.GenerateUI<ChurchListView>("ChurchListView");
		churchListView.Initialize(avatar);
		// The list reports a new proposal here, so ChangePending can swap just this row.
		churchListView.changePending = (AvatarModel a, ProposalModel p) => ChangePending(a, p);
		navigation.BaseUI.AddChild(churchListView, true);
		navigation.PushUI(churchListView, true);
	}

	void OnExtendInventoryButton(ChurchContentBase component, AvatarModel avatar)
	{
		// A null cost means no expansion remains, so only a message is shown.
		var needCrystal = GetRequireExtendCrystal();
		if (needCrystal == null)
		{
			ButlerMessagePopup.Generate(Localization.Get("ChurchView.ExtendCapacityFullMessage"));
			return;
		}
		var popup = UseDiamondWindow.Generate(Localization.Get("ChurchView.ExtendCapacityMessage"),
			needCrystal.Value,
			Localization.Get("ChurchView.ExtendCapacityMessage.OK"), Localization.Get("ChurchView.ExtendCapacityMessage.Cancel"));
		popup.Type = UseDiamondWindow.WindowType.Church;

		// The count label's animator is reset and disabled now and re-enabled only after crystals
		// are spent, so its animation starts from the beginning.
		Animator animator = proposalCountLabel.GetComponent<Animator>();
		ResetExpandingAnimator(animator);

		popup.onUseCrystal = (Action<int, Vector3> applyMethod) =>
		{
			OnCrystalChargesOK(needCrystal.Value, applyMethod);
			Effect effect = proposalCountLabel.GetComponent<Effect>();
			effect.Show();
			animator.enabled = true;
		};
	}

	void OnCrystalChargesOK(int needCrystal, Action<int, Vector3> applyMethod)
	{
		// The expansion runs under a transparent lock. On success the cost goes through
		// applyMethod and the list rebuilds with the new capacity, and AddTo ties the request to
		// this view's lifetime.
		facility.ExpandWithCrystal(Game.User.Items)
			.WithLock(UIManager.LockType.Transparent)
			.Done(x =>
			{
				applyMethod(needCrystal, Vector3.zero);
				RefreshView(() => UpdateView());
			})
			.AddTo(this);
	}

	void OnHeartBrokenButton(ChurchContentBase component, AvatarModel avatarModel)
	{
		var proposal = FindProposal(avatarModel);
		proposal.CheerUp()
			.WithLock()
			.Done(model =>
			{
				var content = FindContent(avatarModel);
				// Exp takes precedence, and rank points are shown only when exp is 0. Each appears
				// as a popup at the row's position.
				if(model.exp != 0)
				{
					// ADV: EXPPointIcon
					IngameController.Instance.AddExp(model.exp, content.gameObject.transform.position, (IconLauncher.Type.Popup));
				}
				else if(model.rankPoint != 0)
				{
					IngameController.Instance.AddRankPoint(model.rankPoint, content.gameObject.transform.position, (IconLauncher.Type.Popup));
				}

				RefreshView(() => UpdateView());
			})
			.Conflict(err =>
			{
				// The split error is read by the keys AvatarComment and WindowComment.
				var comments = ProposalModel.ErrorMassageSplit(err);
				var window = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow");
				window.Initialize(avatarModel, comments["AvatarComment"], comments["WindowComment"], AnimationRequest.Avatar.Hate(null));
			})
			.AddTo(this);
	}

	void SelectRing(AvatarModel avatar)
	{
		if (SingletonBehaviour<AvatarManager>.Instance.IsCapacityOver)
		{
			// アバター所持数がキャパ越えしているので、誘えない。
			string comment = Localization.Get("ChurchView.InventoryMaxAvatarComment");
			string btnText = Localization.Get("ChurchView.InventoryMaxTextComment");
			var window = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("ChurchAvatarRejectWindow");
			window.Initialize(avatar, comment, btnText, AnimationRequest.Avatar.Hate(null));
			return;
		}

		// フリックではない場合、仲良し度を聞いてくるので、フリックの仕様に合わせる
		int needCrystal = GetRequireRetryCrystal(avatar);
		var dialog = SingletonBehaviour<UIManager>.Instance.PresentUI<ChurchSelectRingWindow>("ChurchSelectRingWindow");
		dialog.Initialize(needCrystal);
		// The plain ring passes a null applyMethod, which ConfirmRetry treats as a non-expensive
		// retry.
		dialog.onRing = () => ConfirmRetry(avatar, needCrystal, null);
		dialog.onExpensiveRing = (Action<int, Vector3> applyMethod)
			=> ConfirmRetry(avatar, needCrystal, applyMethod);
	}

	void ConfirmRetry(AvatarModel avatar, int needCrystal, Action<int, Vector3> applyMethod)
	{
		var proposal = FindProposal(avatar);
		var window = SingletonBehaviour<UIManager>.Instance.PresentUI<ProposeApproachWindow>("ChurchProposeWindow");
		window.Initialize(avatar, proposal.toAvatar);
		window.SetRetryView();
		window.onDetail = () => OnApproachDetail(proposal.toAvatar);
		var isExpensive = applyMethod != null;
		window.onOK = (AvatarModel a) =>
		{
			// Crystals are charged only when an expensive retry succeeds; a failed retry applies
			// nothing.
			proposal.Retry(isExpensive)
				.Done(isSuccess =>
				{
					if (isSuccess)
					{
						if (applyMethod != null)
							applyMethod(needCrystal, Vector3.zero);
						RetrySuccess(a, proposal);
					}
					else
					{
						RetryFailed(a, proposal);
					}
				})
				.Conflict(err =>
				{
					var comments = ProposalModel.ErrorMassageSplit(err);
					var commentWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow");
					commentWindow.Initialize(avatar, comments["AvatarComment"], comments["WindowComment"], AnimationRequest.Avatar.Hate(null));
					// Closing the comment window releases the UIManager lock.
					commentWindow.onClose = () => SingletonBehaviour<UIManager>.Instance.Unlock();
				});
		};
	}

	void RetrySuccess(AvatarModel avatar, ProposalModel proposal)
	{
		// The list reloads only after the success sequence finishes.
		var sequence = SingletonBehaviour<SequenceManager>.Instance
			.Generate<SequenceProposalMarriageSuccess>(false, false);
		sequence.Initialize(avatar, proposal);
		sequence.onSequenceFinish = delegate
		{
			RefreshView(delegate
			{
				UpdateView();
			});
		};
		SingletonBehaviour<SequenceManager>.Instance.StartSequence();
	}

	void RetryFailed(AvatarModel avatar, ProposalModel proposal)
	{
		var toAvatar = proposal.toAvatar;
		var sequence = SingletonBehaviour<SequenceManager>.Instance
			.Generate<SequenceProposalMarriageFail>(false, false);
		sequence.Initialize(avatar, toAvatar);
		// After the fail sequence, the row turns heart-broken in place without a reload.
		sequence.onSequenceFinish = () => ChangeRejected(avatar, proposal);
		SingletonBehaviour<SequenceManager>.Instance.StartSequence();
	}

	void ConfirmGiveUp(AvatarModel avatar)
	{
		var confirm = ConfirmWindow.GenerateYesNo(Localization.Get("ChurchView.ConfirmGiveUp"), "ChurchGiveUpWindow");
		confirm.onOK = (ConfirmWindow _) =>
		{
			GiveUp(avatar);
		};
	}

	void GiveUp(AvatarModel avatar)
	{
		var proposal = FindProposal(avatar);
		// Giving up always uses the no-crystal cancel path.
		proposal.Cancel(false)
			.Done(_ =>
			{
				RefreshView(() => UpdateView());
			})
			.Conflict(err =>
			{
				var comments = ProposalModel.ErrorMassageSplit(err);
				var window = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow");
				window.Initialize(avatar, comments["AvatarComment"], comments["WindowComment"], AnimationRequest.Avatar.Hate(null));
				window.onClose = () => SingletonBehaviour<UIManager>.Instance.Unlock();
			})
			.AddTo(this);
	}

	void ConfirmCancel(AvatarModel avatar)
	{
		var proposal = FindProposal(avatar);
		var needCrystal = CrystalCalculator.ProposalCancel;
		var window = SingletonBehaviour<UIManager>.Instance.PresentUI<ProposeCancelWindow>("ChurchCancelWindow");
		window.Initialize(avatar, proposal, needCrystal);
		window.onCancel = (AvatarModel a, ProposalModel p) => Cancel(a, p, needCrystal, null);
		window.onPay = (AvatarModel a, ProposalModel p, Action<int, Vector3> applyMethod) => Cancel(a, p, needCrystal, applyMethod);
	}

	void Cancel(AvatarModel avatar, ProposalModel proposal, int needCrystal, Action<int, Vector3> applyMethod)
	{
		// クリスタルを払ったらペナルティなしでキャンセルできる
		var isUseCrystal = applyMethod != null;
		proposal.Cancel(isUseCrystal)
			.Done(_ =>
			{
				if (applyMethod != null)
					applyMethod(needCrystal, Vector3.zero);
				// Without crystals, charm drops by one with a floor of 1, so 5 becomes 4 and 1
				// stays 1.
				if (!isUseCrystal)
				{
					// 魅力ダウン計算
					int charm = avatar.ability.charm - 1;
					avatar.ability.charm = Mathf.Max(charm, 1);
					string comment = Localization.Format("ChurchView.Param.Charm", 1);
					var content = FindContent(avatar);

					var drop = SingletonBehaviour<UIManager>.Instance.GenerateUI<DropCharm>("DropCharm");
					// The drop popup appears at the row's position on the next unused panel depth.
					drop.Initialize(comment, content.transform.position, UIPanel.nextUnusedDepth);
				}

				RefreshView(() => UpdateView());
			})
			.Conflict(err =>
			{
				var comments = ProposalModel.ErrorMassageSplit(err);
				var window = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>("AvatarCommentWindow");
				window.Initialize(avatar, comments["AvatarComment"], comments["WindowComment"], AnimationRequest.Avatar.Hate(null));
				window.onClose = () => SingletonBehaviour<UIManager>.Instance.Unlock();
			})
			.AddTo(this);
	}

	void CancelCountDownComplete(AvatarModel avatar, ProposalModel proposal)
	{
		ChangeRejected(avatar, proposal);
	}

	void OnApproachDetail(AvatarModel toAvatar)
	{
		if (detailView != null)
			// ボタンが複数回押されないようにする
			return;

		detailView = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarWidgetView>("AvatarWidgetView");
		detailView.InitializeForChurchTarget(toAvatar);
		navigation.BaseUI.AddChild(detailView, true);
		navigation.PushUI(detailView, true);
	}

	ProposalModel FindProposal(AvatarModel avatar)
	{
		if (sentModels == null)
			return null;
		// Matches the avatar's id against fromAvatarId and returns null when sentModels is null or
		// nothing matches.
		return sentModels.Find(m => avatar.id == m.fromAvatarId);
	}

	ChurchContentBase FindContent(AvatarModel avatar)
	{
		// Returns the first row whose avatar id matches, or null.
		return contentList.Find(c => avatar.id == c.avatarModel.id);
	}

	T CreateContent<T>(Prefab prefab, int index)
		where T : ChurchContentBase
	{
		var content = Util.InstantiateTo<T>(contentsGrid.gameObject, prefab);
		// A two-digit prefix, such as 07_ for index 7, keeps row names in worker order.
		content.gameObject.name = index.ToString("D2") + "_" + content.gameObject.name;
		contentList.Add(content);
		return content;
	}

	/// <summary>
	/// プロポーズの数を取得する。
	/// </summary>
	int GetProposalCount()
	{
		// Counts only proposals that are still sent and arranged, matching the capacity check in
		// UpdateView.
		if (sentModels == null)
			return 0;

		int count = 0;
		foreach (var model in sentModels)
		{
			if (!model.IsSent)
				continue;

			if (model.approach != ProposalModel.Approach.Arranged)
				continue;

			++count;
		}

		return count;
	}

	/// <summary>
	/// 婚約中の表示に変更する。
	/// </summary>
	void ChangePending(AvatarModel avatar, ProposalModel proposal)
	{
		// The new row is inserted in place when a slot remains after this proposal. Otherwise a
		// full reload is done, so the other free avatars switch to extend-inventory rows.
		var content = FindContent(avatar);
		contentList.Remove(content);
		// The proposal is added only once, so repeated reports don't inflate the count.
		if (proposal != null && !sentModels.Contains(proposal))
			sentModels.Add(proposal);

		int proposalMarriageCount = GetProposalCount();
		int capacity = facility.Capacity;
		bool isInventoryEmpty = (proposalMarriageCount < capacity);
		if (isInventoryEmpty)
		{
			AddApproaching(avatar, proposal, content.num);
			// The old row is detached before Destroy so the grid repositions without it in this
			// frame.
			content.transform.parent = null;
			Destroy(content.gameObject);

			contentsGrid.repositionNow = true;
			proposalCountLabel.text = Localization.Format("ChurchView.ProposalCount", proposalMarriageCount, capacity);
		}
		else
		{
			RefreshView(() => UpdateView());
		}
	}

	void ChangeRejected(AvatarModel avatar, ProposalModel proposal)
	{
		var content = FindContent(avatar);
		contentList.Remove(content);
		if (proposal != null && !sentModels.Contains(proposal))
			sentModels.Add(proposal);

		// The old row's num is reused, so the replacement keeps its name prefix.
		AddHeartBroken(avatar, content.num);
		content.transform.parent = null;
		Destroy(content.gameObject);

		contentsGrid.repositionNow = true;
	}

	/// <summary>
	/// 家を拡張するのに (まだ拡張する場合) 必要なクリスタル数を取得する。
	/// </summary>
	/// <value>Null when maximum facility expanded</value>
	int? GetRequireExtendCrystal()
	{
		var next = facility.NextExpansion;
		if (next == null)
			return null;

		// The cost is taken from the first ingredient's Amount.
		var needCrystalIndex = 0;
		if (next.Ingredients.Count <= needCrystalIndex)
			Debug.LogError("Error: failed to get MstFacilityExpantionIngredient.");

		return next.Ingredients[needCrystalIndex].Amount;
	}

	int GetRequireRetryCrystal(AvatarModel avatar)
	{
		var proposal = FindProposal(avatar);
		int compatibility = proposal.compatibility;
		return CrystalCalculator.ProposalRetry(compatibility);
	}

	void ResetExpandingAnimator(Animator animator)
	{
		// Clearing and restoring the controller puts the animator back to its default state.
		var state = animator.runtimeAnimatorController;
		animator.runtimeAnimatorController = null;
		animator.runtimeAnimatorController = state;
		animator.enabled = false;
	}
}
