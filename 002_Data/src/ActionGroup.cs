/// <summary>
/// Per-action states; StatusCount marks the count and is not a real state.
/// </summary>
public enum ActionStatus
{
	Invalid,
	Wait,			// そこで待機する
	Walk,			// 指定地点に移動する
	LeaveFacility, 	// 施設から退場する
	EnterFacility,  // 施設に入場する
	Working,
	Working2,
	Working3,
	Happy,			// 喜ぶ
	Sleep, 			// 寝る
	Invisible,		// 画面上から消える
	Totter,			// ふらふらする
	Tired,			// 疲れる
	StatusCount,
};

/// <summary>
/// アクションの``グループ``を表す列挙型です。
/// </summary>
public enum ActionGroup
{
	EnterFacility,// 施設に入場する
	LeaveFacility,// 施設から退場する
	CanTap,// プレイヤータップ可能処理
	Working,// 仕事
	Unique,// 施設固有処理
	/// <summary>
	/// Count marker, not a group.
	/// </summary>
	GroupCount,
};

public enum DisplayNumType
{
    None,
    Vitality,
    Intelligence,
}
