/*
 * Lists the user's worker avatars for the university facility and routes each tap to the matching
 * screen. Initialize runs a chain in order: refresh university data, reload proposals and keep the
 * received ones, run event checks, run the judgement sequence, then remove the loading icon and
 * build the list. Each step wraps a callback API in a one-value observable, so the next step
 * starts only after the previous callback fires. The grouping in GetAvatarCollection and the
 * routing in OnSelect use the same priority: entry in progress, then enrolled, then free to enter.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using UniRx;

public class UniversityAvatarSelectView : BaseUI
{
	[SerializeField]
	Prefab universityAvatarItemPrefab;

	[SerializeField]
	UIGrid grid;

	[SerializeField]
	UIScrollView scrollView;

	[SerializeField]
	UILabel entryCountLabel;

	[SerializeField]
	GameObject loadingIcon;

	[SerializeField]
	UILabel noneLabel;

	[SerializeField]
	UniversityPeriodLabel periodLabel;

	List<ProposalModel> receivedProposals;

	SelectUniversityView selectUniversityView;
	UniversityEntryView universityEntryView;
	UniversityStudentView universityStudentView;
	AvatarCollection universityAvatarList;
	FacilityModel facility;

	LoadingIcon loading;
	List<UniversityAvatarItem> items = new List<UniversityAvatarItem> ();

	public void Initialize ()
	{
		loading = LoadingIcon.InstantiateTo (loadingIcon);
		noneLabel.gameObject.SetActive (false);
		facility = Game.User.Facilities.University;

		// 大学情報の更新 -> 依頼を取ってくる -> イベントチェック -> ジャッジ! -> UIの更新
		UpdateUniversity ()
			.SelectMany (_ => UpdateProposal () // 依頼を取ってくる
				.Do (c => {
					receivedProposals = c.Received;
				}))
			.SelectMany (_ => AvatarEventCheck ()) // イベントチェック
			.SelectMany (_ => JudgementCheck ()) // ジャッジ!
			.Do (_ => Destroy (loading.gameObject))
			.Subscribe (_ => UpdateView ()) // UIの更新
			.AddTo (gameObject)
			;
	}

	IObservable<Unit> UpdateUniversity ()
	{
		return Observable
			.Create<Unit> (observer => {
				IngameController.Instance.Universities.Update (() => {
					// In Unity a destroyed MonoBehaviour compares equal to null, so a callback
					// that arrives after the view is gone emits nothing and the rest of the chain
					// never runs. Because Disposable.Empty is returned, disposing the subscription
					// does not stop the request itself.
					if (this == null) {
						return;
					}
					observer.OnNext (Unit.Default);
					observer.OnCompleted ();
				});
				return Disposable.Empty;
			});
	}

	IObservable<ProposalCollection> UpdateProposal ()
	{
		return Observable
			.Create<ProposalCollection> (observer => {
				SingletonBehaviour<AvatarEventChecker>.Instance.ReloadProposal ((c) => {
					if (this == null) {
						return;
					}
					observer.OnNext (c);
					observer.OnCompleted ();
				});
				return Disposable.Empty;
			});
	}

	IObservable<Unit> AvatarEventCheck ()
	{
		return Observable
			.Create<Unit> (observer => {
				SingletonBehaviour<AvatarEventChecker>.Instance.CheckAllEvent (
					false,
					true,
					() => {
						if (this == null) {
							return;
						}
						observer.OnNext (Unit.Default);
						observer.OnCompleted ();
					}
				);
				return Disposable.Empty;
			});
	}

	IObservable<Unit> JudgementCheck ()
	{
		return Observable
			.Create<Unit> (observer => {
				SequenceUniversityJudgement.CheckAndGenerate (() => {
					if (this == null) {
						return;
					}
					observer.OnNext (Unit.Default);
					observer.OnCompleted ();
				});
				return Disposable.Empty;
			});
	}

	void UpdateEntryCount ()
	{
		var entryCount = IngameController.Instance.Universities.AllEntries.Count;
		// Shows entries across all universities against the facility capacity; for example, 3
		// entries with a capacity of 5 fill the format with 3 and 5.
		entryCountLabel.text = Localization.Format ("UniversityAvatarSelectView.EntryCount", entryCount, facility.Capacity);
	}

	AvatarCollection GetAvatarCollection ()
	{
		AvatarCollection enrolledAvatarCollection = new AvatarCollection ();
		AvatarCollection entryAvatarCollection = new AvatarCollection ();
		AvatarCollection canIEnrollAvatarCollection = new AvatarCollection ();
		foreach (var avatar in SingletonBehaviour<AvatarManager>.Instance.Workers) {
			// Each worker lands in at most one group, checked in this order, so an avatar with an
			// entry in progress is never counted as enrolled. A worker that is neither entered nor
			// enrolled and cannot enter or is not available is left out.
			if (IngameController.Instance.Universities.ExistEntryingAvatar (avatar)) {
				// エントリー中の準備中アバターいる
				entryAvatarCollection.Add (avatar);
			} else if (avatar.IsEnrolledInUniversity) {
				enrolledAvatarCollection.Add (avatar);
			} else if (avatar.CanEntryUniversity && avatar.IsAvailable) {
				canIEnrollAvatarCollection.Add (avatar);
			}
		}
		enrolledAvatarCollection.SortBirthday (true);
		enrolledAvatarCollection.HeadToFirst ();
		entryAvatarCollection.SortBirthday (true);
		entryAvatarCollection.HeadToFirst ();
		canIEnrollAvatarCollection.SortBirthday (true);
		canIEnrollAvatarCollection.HeadToFirst ();

		// The final order is enrolled, then entry in progress, then can-enter, with each group
		// already sorted on its own. For example, two enrolled avatars and one eligible avatar get
		// indices 0 and 1 for the enrolled pair and 2 for the eligible one.
		var concatAvatar = new AvatarCollection ();
		concatAvatar.AddRange (enrolledAvatarCollection);
		concatAvatar.AddRange (entryAvatarCollection);
		concatAvatar.AddRange (canIEnrollAvatarCollection);

		return concatAvatar;
	}

	void UpdateView ()
	{
		UpdateEntryCount ();
		periodLabel.ShowCurrentPeriod ();
		universityAvatarList = GetAvatarCollection ();

		// With no avatars the method stops right after showing the none label, before the grid is
		// cleared.
		if (universityAvatarList.Count == 0) {
			noneLabel.gameObject.SetActive (true);
			return;
		}
		noneLabel.gameObject.SetActive (false);

		Util.DeleteAllChildren (loadingIcon.transform);
		Util.DeleteAllChildren (grid.transform);
		items.Clear ();

		int i = 0;
		foreach (var avatar in universityAvatarList) {
			var universityAvatarItem = Util.InstantiateTo<UniversityAvatarItem> (grid.gameObject, universityAvatarItemPrefab);
			// Index 7 becomes the prefix "0007_", so sorting by name keeps the list order.
			universityAvatarItem.gameObject.name = i.ToString ("D4") + "_" + universityAvatarItem.gameObject.name; // 名前順でソートするために名前を修正
			// receivedProposals is filled by the Initialize chain before UpdateView first runs.
			universityAvatarItem.Initialize (avatar, receivedProposals);
			universityAvatarItem.onSelect = OnSelect;
			items.Add (universityAvatarItem);
			i++;
		}

		grid.repositionNow = true;
		grid.Reposition ();
		scrollView.ResetPosition ();
	}

	void OnSelect (AvatarModel avatar)
	{
		if (IngameController.Instance.Universities.ExistEntryingAvatar (avatar)) {
			// エントリー中
			ShowEntryView (avatar);
		} else if (avatar.IsEnrolledInUniversity) {
			// 学生中
			ShowStudentView (avatar);
		} else {
			// 入学可能
			ShowSelectUniversityView (avatar);
		}
	}

	void ShowSelectUniversityView (AvatarModel avatar)
	{
		// A stored view stops repeated taps from pushing a second one.
		if (selectUniversityView != null) {
			return;
		}
		// A force-graduated avatar gets an OK dialog instead, and the list is rebuilt when the
		// dialog disappears.
		if (avatar.IsUniversityForceGraduated == true) {
			var dialog = AvatarConfirmWindow.GenerateOKAsButler (Localization.Get ("UniversityAvatarSelectView.Graduated.Message"));
			dialog.OnDisappeared = () => {
				this.UpdateView ();
			};
			return;
		}
		selectUniversityView = SingletonBehaviour<UIManager>.Instance.GenerateUI<SelectUniversityView> ();
		navigation.BaseUI.AddChild (selectUniversityView);
		selectUniversityView.Initialize (avatar);
		// UpdateView runs first because it rebuilds items; SyncAvatarAnimation then finds the new
		// row for the entered avatar.
		selectUniversityView.OnEntry = (a) => {
			UpdateView ();
			// 一部エントリー成功時に独立操作可能なアバターアニメーションに変える
			SyncAvatarAnimation (a);
		};
		navigation.PushUI (selectUniversityView);
	}

	void ShowEntryView (AvatarModel avatar)
	{
		if (universityEntryView != null) {
			return;
		}
		universityEntryView = SingletonBehaviour<UIManager>.Instance.GenerateUI<UniversityEntryView> ();
		navigation.BaseUI.AddChild (universityEntryView);
		universityEntryView.Initialize (avatar);
		universityEntryView.OnEntryCancel = () => {
			UpdateView ();
		};
		navigation.PushUI (universityEntryView);
	}

	void ShowStudentView (AvatarModel avatar)
	{
		if (universityStudentView != null) {
			return;
		}
		universityStudentView = SingletonBehaviour<UIManager>.Instance.GenerateUI<UniversityStudentView> ();
		navigation.BaseUI.AddChild (universityStudentView);
		universityStudentView.Initialize (avatar);
		navigation.PushUI (universityStudentView);
	}

	void SyncAvatarAnimation (AvatarModel avatar)
	{
		// Rows are matched by avatar id; if no row has that id, no animation changes.
		var syncItem = items.Find (i => {
			return i.Avatar.id == avatar.id;
		});
		if (syncItem != null) {
			// 同期
			syncItem.ChangeAvatarAnimation (AnimationRequest.Avatar.Walk (University.examineeAnimationName));
		}
	}
}
