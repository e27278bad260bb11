/*
 * Carries everything the avatar detail window needs to show one member and change the selection,
 * and passes it on unchanged to the widget. The fields are readonly and set once in the
 * constructor. The three lists and the select callback are references, so the widget reads and
 * changes the same lists the caller holds.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// パレード・アサインの詳細ウインドウ初期化パラメータ
/// </summary>
public struct ParadeAssignDetailWindowParameter
{
	/// <summary>
	/// 強制
	/// </summary>
	public readonly bool isMandatory;
	/// <summary>
	/// 最大数
	/// </summary>
	public readonly int maxAvailableAvatarCount;
	/// <summary>
	/// 王子２フラグ
	/// </summary>
	public readonly bool isPrince2;
	/// <summary>
	/// パレードの主
	/// </summary>
	public readonly Model.MstRank paradeUserRank;
	/// <summary>
	/// 対象のメンバー
	/// </summary>
	public readonly ParadeMemberModel member;
	/// <summary>
	/// 比較器
	/// </summary>
	public readonly ParadeMemberComparer comparer;
	/// <summary>
	/// 対象の候補
	/// </summary>
	public readonly List<ParadeMemberModel> availableMembers;
	/// <summary>
	/// 当初選択していたメンバー
	/// </summary>
	public readonly List<ParadeMemberModel> originalSelectedMembers;
	/// <summary>
	/// 現在選択中のメンバー
	/// </summary>
	public readonly List<ParadeMemberModel> selectedMembers;
	/// <summary>
	/// 決定アクション。メンバーとボタン座標を渡す。
	/// 戻り値は決定可能であれば true
	/// </summary>
	public readonly Func<ParadeMemberModel, UnityEngine.Vector3, bool> selectAction;

	/// <summary>
	/// 空席表示かどうか
	/// </summary>
	public readonly bool isSeatAvailabilityLabelType;

	/// <summary>
	/// Each argument is stored as given, with no checks; the lists are not copied.
	/// </summary>
	public ParadeAssignDetailWindowParameter(
		bool isMandatory,
		int maxAvailableAvatarCount,
		bool isPrince2,
		Model.MstRank paradeUserRank,
		ParadeMemberModel member,
		ParadeMemberComparer comparer,
		List<ParadeMemberModel> availableMembers,
		List<ParadeMemberModel> originalSelectedMembers,
		List<ParadeMemberModel> selectedMembers,
		Func<ParadeMemberModel, UnityEngine.Vector3, bool> selectAction,
		bool isSeatAvailabilityLabelType
	)
	{
		this.isMandatory = isMandatory;
		this.maxAvailableAvatarCount = maxAvailableAvatarCount;
		this.isPrince2 = isPrince2;
		this.paradeUserRank = paradeUserRank;
		this.member = member;
		this.comparer = comparer;
		this.availableMembers = availableMembers;
		this.originalSelectedMembers = originalSelectedMembers;
		this.selectedMembers = selectedMembers;
		this.selectAction = selectAction;
		this.isSeatAvailabilityLabelType = isSeatAvailabilityLabelType;
	}
}

/// <summary>
/// Window shell whose only job is forwarding the parameter to the embedded avatar widget.
/// </summary>
public class ParadeAssignAvatarDetailWindow : WindowUI
{
	[UnityEngine.SerializeField]
	private ParadeAssignAvatarDetailWidget avatarWidget;

	public void Initialize(ParadeAssignDetailWindowParameter parameter)
	{
		avatarWidget.Initialize(parameter);
	}
}
