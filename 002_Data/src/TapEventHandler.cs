/*
 * Forwards each tap, after base handling, to the optional onTap delegate, passing the home flag.
 */
using System;
using Model;
using UnityEngine;

// 汎用のタップ時のイベントを登録してイベントハンドラ
public class TapEventHandler : FieldObject {
	// なにかをタップしたら実行するイベント
	[NonSerialized]
	public Action<bool> onTap;// イベントハンドラ

	public override void OnTap(bool isHome) {
		base.OnTap(isHome);

		if (onTap != null) {
			onTap(isHome);
		}
	}
}
