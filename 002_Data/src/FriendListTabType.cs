public enum FriendListTabType
{
	Friend,  //フレンド
	FriendSent, //フレンド申請送信
	FriendReceived, //フレンド申請受信
	/// <summary>
	/// Tab kinds of the friend list, in display order.
	/// </summary>
	Tugutomo,
	Relative,   //親戚
	Bookmark , //しおり
	Other , //その他
	Block , //ブラックリスト
}
