using System;
using System.Collections.Generic;
using UnityEngine;

// productionCode

/// <summary>
/// 貴族レセプションのアバター選択時の詳細ウィンドウ
/// </summary>
public class ParadeReceptionAvatarDetailWindow : WindowUI
{
	[SerializeField]
	ParadeReceptionAvatarDetailWidget avatarWidget;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="reception">行うレセプション</param>
	/// <param name="member">選択中のメンバー</param>
	/// <param name="members">レセプション可能なメンバー一覧</param>
	/// <param name="onDecieded">レセプションが決定した時に呼ばれる</param>
	public void Initialize(EvtParadeReception reception, ParadeMemberModel member, List<ParadeMemberModel> members, Action<ParadeMemberModel> onDecieded)
	{
		// Passes everything straight to the widget; the callback fires with the member shown when
		// decide is pressed.
		avatarWidget.Initialize(reception, member, members, onDecieded);
	}
}
