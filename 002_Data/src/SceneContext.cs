/*
 * Static record of whose scene is shown and how it is viewed; IsHome is true when userId is empty
 * or equals the player's own id.
 */
using System;
using UniRx;

public class SceneContext
{
	public enum Type
	{
		Owner, // 自身
		Friend, // 友だち
		Guest, // ゲスト（訪問客ではない＆ログインしていない状態　or 公開ページのみ見ているユーザ）
	}

	// 今表示しているシーンはどのユーザのどういうコンテキストなのか

	public static int? userId;

	public static AvatarModel visitingAvatar;

	public static Type type;
	public static bool isUserChanged;

	static public bool IsHome {
		get {
			return userId == null || userId == Game.User.Id;
		}
	}

	static public bool IsWatcher {
		get {
			return type == Type.Guest;
		}
	}

	/// <summary>
	/// ゲストユーザー情報のうち内部時間サーバーから取得した情報に関して
	/// サーバコール前の状態に戻す
	/// </summary>
	public static void Reset() {
		// isUserChanged is left as it was.
		userId = null;
		visitingAvatar = null;
		type = Type.Owner;

	}
}
