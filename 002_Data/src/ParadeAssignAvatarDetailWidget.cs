/*
 * Shows one parade candidate avatar in the assign detail window and lets the user toggle that
 * avatar's selection. Initialize copies the window parameter into fields, waits for the avatars of
 * every non-butler member to load, and hands the matching avatar plus the loaded list to the base
 * switcher. UpdateWidget then redraws the name, gender, condition marks, join state, counts and
 * panel animation for the avatar shown. The member lists and selectAction are shared by reference
 * with the caller, so a selection changed through selectAction appears here when the labels are
 * refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniPromise;

public class ParadeAssignAvatarDetailWidget : AvatarSwitchBase
{
	[SerializeField]
	private ParadeAssignConditionView conditionView;

	[SerializeField]
	private UIAvatarNameView avatarName;

	[SerializeField]
	private UIAvatarGenderIcon avatarGenderIcon;

	[SerializeField]
	private ParadeUserOverlayLabel friendLabel;

	/// <summary>
	/// このアバターがアサインされているかのToggle、演出向け
	/// </summary>
	[SerializeField]
	private UIToggle joinToggle;
	[SerializeField]
	private GameObject joined;

	/// <summary>
	/// 遊び相手の人数。
	/// </summary>
	[SerializeField]
	private ParadeMemberLabel memberLabel;

	/// <summary>
	/// 空席数
	/// </summary>
	[SerializeField]
	private ParadeSeatAvailabilityLabel seatAvailabilityLabel;

	/// <summary>
	/// ボタン
	/// </summary>
	[SerializeField]
	private UIButton joinButton;

	private bool isMandatory;
	private int maxAvailableAvatarCount;

	private ParadeMemberComparer comparer;

	/// <summary>
	/// Subscription that waits for the shown avatar's manneri state to change; it is kept so it can
	/// be disposed when the widget redraws.
	/// </summary>
	private IDisposable manneriObservable;

	/// <summary>
	/// 対象の候補
	/// </summary>
	private List<ParadeMemberModel> availableMembers;
	/// <summary>
	/// 当初選択していたメンバー
	/// </summary>
	private List<ParadeMemberModel> originalSelectedMembers;
	/// <summary>
	/// 現在選択中のメンバー
	/// </summary>
	private List<ParadeMemberModel> selectedMembers;
	/// <summary>
	/// 決定アクション。メンバーとボタン座標を渡す。
	/// 戻り値は決定可能であれば true
	/// </summary>
	private Func<ParadeMemberModel, UnityEngine.Vector3, bool> selectAction;

	private ParadeParticipationSummaryModel participation;
	
	/// <summary>
	/// 現在表示中のアバター
	/// </summary>
	private ParadeMemberModel CurrentMember {
		get {
			return availableMembers.Find(p => p.AvatarId == avatar.id);
		}
	}

	/// <summary>
	/// 選択しているか
	/// </summary>
	private bool Joined {
		get {
			// Checks the selection as it stood when the window opened, not the live one, so this
			// stays fixed while the user toggles.
			return originalSelectedMembers.Contains(CurrentMember);
		}
	}

	public void Initialize(ParadeAssignDetailWindowParameter parameter)
	{
		this.isMandatory = parameter.isMandatory;
		this.maxAvailableAvatarCount = parameter.maxAvailableAvatarCount;
		this.comparer = parameter.comparer;
		this.availableMembers = parameter.availableMembers;
		this.originalSelectedMembers = parameter.originalSelectedMembers;
		this.selectedMembers = parameter.selectedMembers;
		this.selectAction = parameter.selectAction;

		conditionView.Initialize(parameter.paradeUserRank, parameter.isPrince2);

		memberLabel.gameObject.SetActive(!parameter.isSeatAvailabilityLabelType);
		seatAvailabilityLabel.gameObject.SetActive(parameter.isSeatAvailabilityLabelType);

		// Butler members are left out of the loaded avatar list.
		var promises = availableMembers.Where(p => !p.IsButler).Select(p => p.Avatar).ToList();
		Promises.AllDone(promises)
			.Select(avatars => new List<AvatarModel>(avatars))
			.Done(avatars =>
			{
				avatar = avatars.Find(a => a.id.Value == parameter.member.AvatarId);

				Initialize(avatar, avatars);
			})
			.AddTo(this);

	}

	protected override void UpdateWidget()
	{
		base.UpdateWidget();

		avatarName.Initialize(avatar);
		avatarGenderIcon.Gender = avatar.gender;
		conditionView.SetAvatar(avatar);
		UpdateCurrentNobleMark();
		UpdateJoined();
		UpdateSummaryLabel();

		ParadeMemberModel currentMember = CurrentMember;
		// The animation request depends on the comparer's active key and on whether the member was
		// in the original selection.
		avatarPanel.Initialize(avatar, proposals, false,
			animRequest: ParadeAssignDecorator.GetAnimationRequest(comparer, currentMember, Joined));

		if (currentMember.HasForeignUserName)
		{
			friendLabel.IsActive = true;
			friendLabel.SetNGUIAvatar(avatarPanel.Control);
			friendLabel.UserName = currentMember.ForeignUserName;
		}
		else
		{
			friendLabel.IsActive = false;
		}

		// Drop any watcher left from a previous redraw before possibly starting a new one, so at
		// most one is active at a time.
		if (manneriObservable != null)
		{
			manneriObservable.Dispose();
			manneriObservable = null;
		}

		// The tired animation is only considered for avatars that were not in the original
		// selection.
		if (!Joined)
		{
			UpdateManneriAnimation();
		}
	}

	private void UpdateManneriAnimation()
	{
		var manneri = Game.User.ParadeBundle.FindOrCreateManneri(avatar.id.Value);
		if (manneri.IsManneri)
		{
			avatarPanel.Control.ChangeAnimation(
				AnimationRequest.Avatar.Tired());

			// ObserveEveryValueChanged emits the current value first; Skip(1) ignores it and First
			// stops after the first real change, which redraws the widget and so checks the state
			// again.
			manneriObservable = manneri.ObserveEveryValueChanged(m => m.IsManneri)
				.Skip(1)
				.First()
				.Subscribe(_ =>
				{
					// 解除されたらリフレッシュ
					UpdateWidget();
				})
				.AddTo(this);
		}
	}

	private void UpdateJoined()
	{
		// The toggle follows the live selection while the joined marker follows the original one;
		// for example, an avatar selected at open and since deselected shows the marker with the
		// toggle off.
		joinToggle.value = selectedMembers.Contains(CurrentMember);
		joined.SetActive(Joined);
		joinToggle.GetComponentInChildren<TweenColor>().PlayReverse();
	}

	private void UpdateSummaryLabel()
	{
		if (memberLabel.gameObject.activeSelf)
		{
			memberLabel.Initialize(isMandatory, selectedMembers.Count, maxAvailableAvatarCount);
		}
		else
		{
			// Seat mode shows the selected and free counts; for example, a maximum of 5 with 2
			// selected passes 2 and 3.
			seatAvailabilityLabel.Initialize(selectedMembers.Count, maxAvailableAvatarCount - selectedMembers.Count, false);
		}
	}

	private void UpdateCurrentNobleMark()
	{
		if (!comparer.IsCharmKey)
		{
			var nobleType = comparer.NobleTypeFromCurrentKey;

			if (nobleType != null)
			{
				// Sub key 0 marks the noble alone; any other sub key marks the noble's reception
				// type, and nothing is marked when that type cannot be derived.
				if(comparer.CurrentSubKey == 0)
				{
					conditionView.SetCurrentNoble(nobleType.Value);
				}
				else
				{
					var type = comparer.ReceptionTypeFromCurrentSubKey;
					if (type != null)
						conditionView.SetCurrentNobleReception(nobleType.Value, type.Value);
				}
			}
		}
		
	}
	
	/// <summary>
	/// 参加ボタン
	/// </summary>
	public void OnJoinButton()
	{
		// 決定アクションを呼び出して成否確認
		joinToggle.value = selectAction(CurrentMember, joinButton.transform.position);
		// Refreshed after selectAction, because that callback can change the shared
		// selectedMembers count.
		UpdateSummaryLabel();
	}
}
