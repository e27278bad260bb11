/*
 * Lets the player pick which parade member attends the current noble's reception. Initialize shows
 * the reception summary and waits for the avatars of all non-butler members. It then builds the
 * fulfillment comparer, sorts the members and fills a recycling scroll view of ParadeReceptionItem
 * rows. Tapping a row selects it, or opens the manneri reduction window for a member with
 * IsManneri. Both the detail window's callback and the decide button check CanAppease before
 * setting DecidedMember and closing.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UniPromise;
using UniRx;
using UnityEngine;

// productionCode

/// <summary>
/// 貴族レセプション画面
/// </summary>
public class ParadeReceptionWindow : WindowUI
{
	[SerializeField]
	UIRollScrollView				scrollView;

	[SerializeField]
	Prefab							receptionItemPrefab;
	
	[SerializeField]
	UIButton						decideButton;

	[SerializeField]
	ParadeReceptionDetail			receptionDetail;

	[SerializeField] 
	Transform loadingIconRoot;

	ParadeModel						parade;
	/// <summary>
	/// Built only after all avatars load; sorting, row grades and CanAppease all read it.
	/// </summary>
	ParadeMemberComparer			comparer;
	List<ParadeMemberModel>			availableMembers;
	ParadeMemberModel				selectedMember;
	Action<ParadeMemberModel>		onSelected;

	/// <summary>
	/// Assigned only after a choice passes CanAppease, just before the window closes.
	/// </summary>
	public ParadeMemberModel		DecidedMember { get; private set; }

	public void Initialize()
	{
		parade						= Game.User.ParadeBundle.Parade;

		// Stays disabled until UpdateSelectMember accepts a non-manneri member.
		decideButton.isEnabled		= false;

		receptionDetail.Initialize(parade.CurrentNoble.EvtParadeReception);

		availableMembers			= parade.Members.Where(p => !p.IsButler).ToList();

		LoadingIcon loding = LoadingIcon.InstantiateTo(loadingIconRoot.gameObject,false,LoadingIcon.Type.Default);
		var promises = availableMembers
			.Select(p => p.Avatar)
			.ToList();

		// CreateAptitudeValues is registered before InitializeScrollView because the rows read the
		// comparer it creates.
		Promises.AllDone(promises)
			.Select(avatars => new List<AvatarModel>(avatars))
			.Done(CreateAptitudeValues)
			.Done(avatars => 
			{
				loding.Destroy();
			})
			.Done(avatars =>
			{
				InitializeScrollView();
			})
			.AddTo(this);

	}

	void InitializeScrollView()
	{
		SortAvailableMembers();

		// Each returned row object is bound to the member at its index; onUpdateItem later rebinds
		// rows to other indices.
		var gameObjs = scrollView.Initialize(availableMembers.Count, receptionItemPrefab.gameObject, 8);

		for (int i = 0; i < gameObjs.Count; i++)
		{
			InitForItemAtIndex(i, gameObjs[i]);
		}

		scrollView.onUpdateItem = InitForItemAtIndex;
	}

	void InitForItemAtIndex(int number, GameObject obj)
	{
		var receptionItem = obj.GetComponent<ParadeReceptionItem>();

		var member = availableMembers[number];
		// Each row's grade comes from the comparer's fulfillment score for that member.
		receptionItem.Initialize(member, EvtParadeReception.GetAptitudeGrade(comparer.GetFulfillment(member)), OnSelect, OnDetail);

		// While nothing is selected, rows keep the cleared highlight set by
		// ParadeReceptionItem.Initialize.
		if (selectedMember != null)
		{
			receptionItem.Selection = receptionItem.Member.AvatarId.Value == selectedMember.AvatarId.Value;
		}
	}

	// アバターをソートする
	void SortAvailableMembers()
	{
		// Sorts with the descending comparer, then moves manneri members to the end while keeping
		// their relative order. For example, the sorted list A, M1, B, M2, where M1 and M2 are
		// manneri, becomes A, B, M1, M2.
		availableMembers.Sort(comparer);

		var manneriAvatars = new List<ParadeMemberModel>();
		// マンネリのアバターを末尾に回す
		foreach (var avatar in availableMembers)
		{
			if (avatar.IsManneri)
			{
				manneriAvatars.Add(avatar);
			}
		}
		foreach (var avatar in manneriAvatars)
		{
			availableMembers.Remove(avatar);
			availableMembers.Add(avatar);
		}
	}

	// 各アバターの適正値を算出する
	void CreateAptitudeValues(List<AvatarModel> avatars)
	{
		// Uses every reception sharing the current noble's rank category; if none match, it falls
		// back to the receptions with the highest rank category in the event.
		var currentReceptionRankCategory = parade.CurrentNoble.EvtParadeReception.rankCategory;
		var currentReceptions = EvtParade.Current.receptions.Where(r => r.rankCategory == currentReceptionRankCategory).ToList();

		// 適合もっとも緩い場合
		if (!currentReceptions.Any())
		{
			var maxRankCategory = EvtParade.Current.receptions.Select(r => r.rankCategory).Max();
			currentReceptions = EvtParade.Current.receptions.Where(r => r.rankCategory == maxRankCategory).ToList();
		}

		// The comparer is keyed to the current reception, and the Descending order is what
		// SortAvailableMembers relies on.
		comparer = new ParadeMemberComparer(parade.CurrentNoble.NobleType, currentReceptions, avatars);
		comparer.SetKey(parade.CurrentNoble.EvtParadeReception);
		comparer.CurrentOrder		= ParadeMemberComparer.Order.Descending;
	}

	// マンネリ選択
	void ShowManneri(ParadeMemberModel member)
	{
		var win = SingletonBehaviour<UIManager>.Instance.PresentUI<ParadeManneriReduceWindow>();
		// UpdateItems and OnConflict are passed in as callbacks: the first rebinds the visible
		// rows, and the second shows a message in an OK dialog.
		win.Initialize(member, UpdateItems, OnConflict);
	}

	// アイテムを更新
	void UpdateItems()
	{
		scrollView.UpdateCurrentItems();
	}

	void OnConflict(string msg)
	{
		ConfirmWindow.GenerateOK(msg, null);
	}

	// アバター選択
	void OnSelect(ParadeReceptionItem selectedItem)
	{
		UpdateSelectMember(selectedItem.Member);
	}

	// 選択アバター更新
	void UpdateSelectMember(ParadeMemberModel member)
	{
		// マンネリは選択しない
		if (member.IsManneri)
		{
			// A manneri member is never selected; the reduction window opens instead and the
			// current selection is left as it was.
			ShowManneri(member);
			return;
		}

		selectedMember = member;

		// Only the live row objects are updated here; rows bound later pick up the highlight in
		// InitForItemAtIndex.
		foreach (var obj in scrollView.Objects)
		{
			var receptionItem = obj.GetComponent<ParadeReceptionItem>();
			receptionItem.Selection = receptionItem.Member.AvatarId.Value == selectedMember.AvatarId.Value;
		}

		decideButton.isEnabled = true;
	}
		
	// 詳細表示
	void OnDetail(ParadeReceptionItem item)
	{
		var window = SingletonBehaviour<UIManager>.Instance.PresentUI<ParadeReceptionAvatarDetailWindow>();

		window.Initialize(parade.CurrentNoble.EvtParadeReception, item.Member, availableMembers, member =>
		{
			// マンネリは決定出来ない
			if (member.IsManneri)
			{
				ShowManneri(member);
				return;
			}

			// 機嫌マックスでなく、適性度が良好以下の時は宥められない
			selectedMember = member;
			// selectedMember is assigned just before this check because CanAppease reads the
			// fulfillment of selectedMember.
			if (!CanAppease(member))
			{
				AvatarConfirmWindow.GenerateOKAsButler(Localization.Get("ReceptionWindow.CanNotAppease"));
				return;
			}
				
			DecidedMember = selectedMember;

			window.Close();
			Close();
		});
	}

	/// <summary>
	/// 貴族の機嫌を直すことができるか
	/// </summary>
	/// <returns></returns>
	bool CanAppease(ParadeMemberModel member)
	{
		// Fulfillment of zero or below never passes; a positive value passes at every angry level
		// except 1, which the next check narrows.
		var fulfillment = comparer.GetFulfillment(selectedMember);
		if (fulfillment <= 0f)
		{
			return false;
		}

		// At angry level 1, only a member with the Best aptitude grade is accepted.
		if (parade.CurrentNoble.CurrentAngryLevel == 1)
		{
			EvtParadeReception.AptitudeGrade grade = EvtParadeReception.GetAptitudeGrade(fulfillment);

			if (grade != EvtParadeReception.AptitudeGrade.Best)
			{
				return false;
			}
		}

		return true;
	}

	// 決定押下
	public void OnDecideButtonClick()
	{
		// This is the same check as the detail callback; on failure the window stays open and the
		// selection is unchanged.
		if (!CanAppease(selectedMember))
		{
			AvatarConfirmWindow.GenerateOKAsButler(Localization.Get("ReceptionWindow.CanNotAppease"));
			return;
		}

		DecidedMember = selectedMember;
		Close();
	}
}
