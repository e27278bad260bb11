/// <summary>
/// Lists the activity states, from walks, school, university and shopping trips to facility entry
/// and exit, tutor, train, parade and voyage steps, with Invalid first; StatusCount comes last, so
/// its integer value equals the number of members declared before it.
/// </summary>
public enum ComStatus
{
	Invalid,
	GotoWalk,
	ReturnWalk,
	GotoSchool,		// 学校への移動
	ReturnSchool,	// 学校からの帰宅
	LeaveMyHouse,	// 自宅施設から外へ
	EnterMyHouse,	// 自宅施設へ入る
	PlowField,
	VisitedNeighbor,
	Nursery,
	Construct,
	StockFarm,
	FeedMill,
	Manufacturer,
	Apparel,
	ActionDecoration,
	EnterFacility,			// 施設に入店中
	LeaveFacility,			// 施設から退店中
	VisitedShopper,			// ショップへ訪問中
	GoToShopping,			// ショップへの買い物処理
	ReturnShopping,			// ショップから帰宅処理
	GoToTutor,
	LeaveTutor,
	ReturnTutor,
	MaidWalk,				// メイドが自宅施設内を歩く
	GoToPraingBaby,
	WaitPraingBaby,
	ReturnPraingBaby,
	GotoTrain,
	EnterTrain,
	ReturnTrain,
	LeaveTrain,
	GotoUniversity,			// 大学へ行く
	ReturnUniversity,		// 大学から帰る
	ParadeNoisy,
	ParadeCheer,
	ParadeCheerReset,
	ParadeAssign,
	ParadeUnassign,
	JoinFarm,
	EnterVoyage,
	LeaveVoyage,
	StatusCount,
}
