/*
 * Shows one reception candidate in detail, lets the player page through the other candidates, and
 * passes the confirmed one back. Initialize waits for the avatars of all non-butler members to
 * load, then hands that list and the chosen avatar to the base switcher. UpdateWidget overrides
 * the base hook and redraws the name, gender, conditions, panel animation and friend label for the
 * avatar now shown. CurrentMember maps that avatar back to its member by avatar id for the decide
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniPromise;
using UniRx;
using UnityEngine;

// productionCode

/// <summary>
/// 貴族レセプションのアバター選択時のウィジェット
/// </summary>
public class ParadeReceptionAvatarDetailWidget : AvatarSwitchBase
{
	[SerializeField]
	ParadeAssignConditionView conditionView;

	[SerializeField]
	UIAvatarNameView avatarName;

	[SerializeField]
	UIAvatarGenderIcon avatarGenderIcon;

	[SerializeField]
	ParadeUserOverlayLabel friendLabel;

	List<ParadeMemberModel> availableMembers;
	EvtParadeReception evtParadeReception;
	Action<ParadeMemberModel> onDecieded;

	/// <summary>
	/// Watch on the current member's IsManneri flag; UpdateWidget disposes it before re-arming, so
	/// at most one watch is live.
	/// </summary>
	IDisposable manneriObservable;

	ParadeMemberModel CurrentMember
	{
		get
		{
			return availableMembers.Find((p) => p.AvatarId == avatar.id);
		}
	}

	// 初期化
	public void Initialize(
		EvtParadeReception reception,
		ParadeMemberModel member,
		List<ParadeMemberModel> availableMembers,
		Action<ParadeMemberModel> onDecieded)
	{
		evtParadeReception = reception;
		this.availableMembers = availableMembers;
		this.onDecieded = onDecieded;

		conditionView.Initialize(Game.User.Rank, Game.User.ParadeBundle.Parade.IsPrince2);

		var promises = availableMembers.Where(p => !p.IsButler)
			.Select(p => p.Avatar)
			.ToList();
		Promises.AllDone(promises)
			.Select(avatars => new List<AvatarModel>(avatars))
			.Done(avatars =>
			{
				avatar = avatars.Find(a => a.id.Value == member.AvatarId);
				Initialize(avatar, avatars);
			})
			.AddTo(this);
	}

	// 決定ボタン押下
	public void OnDecideButtonClicked()
	{
		onDecieded(CurrentMember);
	}

	protected override void UpdateWidget()
	{
		base.UpdateWidget();

		avatarName.Initialize(avatar);
		avatarGenderIcon.Gender = avatar.gender;

		conditionView.SetAvatar(avatar);
		conditionView.SetCurrentNobleReception(evtParadeReception);

		ParadeMemberModel member = CurrentMember;

		avatarPanel.Initialize(avatar, proposals, false,
			EvtParadeReceptionDecorator.ReceptionAnimation(evtParadeReception.GetAptitudeGrade(avatar), member));

		// The friend label appears only for a foreign member whose avatar belongs to another user.
		if (member.IsForeign && avatar.userId != Game.User.Id)
		{
			friendLabel.IsActive = true;
			friendLabel.SetNGUIAvatar(avatarPanel.Control);
			friendLabel.UserName = member.ForeignUserName;
		}
		else
		{
			friendLabel.IsActive = false;
		}

		if (manneriObservable != null)
		{
			manneriObservable.Dispose();
			manneriObservable = null;
		}

		UpdateManneriAnimation();
	}

	void UpdateManneriAnimation()
	{
		ParadeMemberModel member = CurrentMember;
		if (member.IsManneri)
		{
			avatarPanel.Control.ChangeAnimation(AnimationRequest.Avatar.Tired());

			// Skip(1) drops the value emitted at subscription, and First() ends the watch after
			// the first real change, which triggers exactly one redraw.
			manneriObservable = member.ObserveEveryValueChanged(m => m.IsManneri)
				.Skip(1)
				.First()
				.Subscribe(_ =>
				{
					UpdateWidget();
				})
				.AddTo(this);
		}
	}
}
