/*
 * Lists balloon cargo that other players want help with, split into a friend tab and a global tab,
 * each cached in a dictionary keyed by help type. LoadHelps draws a cached tab at once or fetches
 * it from the server. An empty fetch falls through to OnShuffle, which requests a new list, locks
 * the UI and disables the shuffle button for a cool-down. Replies go through StoreHelpModelList,
 * which redraws only when the reply's type is still the selected tab. Rows are rebuilt from
 * scratch on every UpdateView.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BalloonHelpView : BaseUI
{
	#region SerializeField

	[SerializeField] Prefab itemPrefab;

	[SerializeField] GameObject loadingIconPos;

	[SerializeField] UIGrid grid;

	[SerializeField] UIScrollView scrollView;

	[SerializeField] UILabel nothingHelpsLabel;
	[SerializeField] UIButton shuffleButton;

	#endregion

	/// <summary>
	/// Filled per tab as replies arrive. A missing key means that tab has not been loaded, which is
	/// how LoadHelps decides whether to fetch.
	/// </summary>
	Dictionary<BalloonCargoModel.HelpType, List<BalloonHelpModel>> helpModelList;

	BalloonCargoModel.HelpType currentHelpType = BalloonCargoModel.HelpType.FriendHelp;

	/// <summary>
	/// Valid only after the current tab's list has been stored; before that, the dictionary lookup
	/// throws KeyNotFoundException.
	/// </summary>
	public List<BalloonHelpModel> HelpModelList {
		get {
			return helpModelList [currentHelpType];
		}
	}

	public void Initialize ()
	{
		helpModelList = new Dictionary<BalloonCargoModel.HelpType, List<BalloonHelpModel>> ();

		nothingHelpsLabel.text = Localization.Get ("BalloonHelpView.NothingLabel");
		// 求められている荷物のリストを表示
		LoadHelps ();
	}

	/// <summary>
	/// リスト表示を更新するメソッド
	/// </summary>
	public void UpdateView ()
	{
		Util.DeleteAllChildren (grid.transform);

		var helpModelList = this.helpModelList [currentHelpType];

		var addCount = 0;
		for (int i = 0; i < helpModelList.Count; i++) {
			var itemGO = Util.InstantiateTo<BalloonHelpListItem> (grid.gameObject, itemPrefab);

			// 表示部分にユーザー情報が無いと、アバターが二頭身の初期状態で表示されてしまうので、ここで済ませる。
			// utilize_user_list_itemと同じ処理。isGameFriendでアバターの表示が決まる。
			var isFriend = currentHelpType == BalloonCargoModel.HelpType.FriendHelp;
			// This writes to the shared player model before Initialize draws the icon, so the
			// avatar renders according to the tab's friend status.
			helpModelList [i].player.isGameFriend = isFriend;

			itemGO.Initialize (helpModelList [i], this);
			addCount++;
		}

		grid.Reposition ();
		scrollView.ResetPosition ();
		// addCount ends equal to the list count, so the empty label shows exactly when the current
		// tab's list is empty.
		nothingHelpsLabel.gameObject.SetActive (addCount <= 0);
	}

	/// <summary>
	/// 支援が完了した物を消す操作
	/// </summary>
	/// <param name="cargoModel"></param>
	public void RemoveHelpCargo (BalloonCargoModel cargoModel)
	{
		// Removes by cargo id from every cached tab, so a cargo listed under both tabs disappears
		// from each.
		foreach (var help in helpModelList) {
			help.Value.RemoveAll (h => h.cargo.id == cargoModel.id);
		}
	}

	void LoadHelps ()
	{
		if (helpModelList.ContainsKey (currentHelpType)) {
			// すでにロードしているとき
			UpdateView ();
			return;
		}
		nothingHelpsLabel.gameObject.SetActive (false);
		LoadingIcon.InstantiateTo (loadingIconPos, false, LoadingIcon.Type.Default);

		// 荷物のリストの取得
		var requestType = currentHelpType;
		BalloonHelpModel.Index (requestType, helpList => {
			Util.DeleteAllChildren (loadingIconPos.transform);

			if (helpList.Count <= 0) {
				// リストが取れなかったらシャッフルする。
				if (requestType == currentHelpType) {
					OnShuffle ();
				}
			} else {
				StoreHelpModelList (requestType, helpList);
			}
		});
	}

	/// <summary>
	/// 手伝ってほしい荷物をシャッフルする
	/// </summary>
	public void OnShuffle ()
	{
		nothingHelpsLabel.gameObject.SetActive (false);
		LoadingIcon.InstantiateTo (loadingIconPos, false, LoadingIcon.Type.Default);
		// The cool-down coroutine runs independently of the shuffle reply; the button re-enables
		// after the interval even if the reply is still pending.
		StartCoroutine (ButtonTimer ());

		// shuffleのクールタイム中に画面のロックを行う
		SingletonBehaviour<UIManager>.Instance.Lock (UIManager.LockType.Transparent);
		var requestType = currentHelpType;
		BalloonHelpModel.Shuffle (requestType, helpList => {
			// Unlock runs on both the success and the error path, so the lock taken above is
			// released either way.
			SingletonBehaviour<UIManager>.Instance.Unlock ();
			// 一旦削除する、かつ読み込んだリストを更新
			StoreHelpModelList (requestType, helpList);
		}, message => {
			// エラー内容を表示
			SingletonBehaviour<UIManager>.Instance.Unlock ();
			Util.DeleteAllChildren (loadingIconPos.transform);
			Util.DeleteAllChildren (grid.transform);

			nothingHelpsLabel.gameObject.SetActive (true);
			// The server's error message replaces the localized empty-list text in the same label.
			nothingHelpsLabel.text = message;
		});
	}

	IEnumerator ButtonTimer ()
	{
		// CoolTimeの間ボタンを押せなくする
		shuffleButton.isEnabled = false;
		// The wait length comes from the event settings, read each time a shuffle starts.
		yield return new WaitForSeconds (Game.Evt.balloon.shuffleIntervalSeconds);
		// CoolTime後にボタンを押せるようにする
		shuffleButton.isEnabled = true;
	}

	/// <summary>
	/// Setups the help model list.
	/// </summary>
	/// <param name="helpList">Help list.</param>
	void SetupHelpModelList (List<BalloonHelpModel> helpList)
	{
		Util.DeleteAllChildren (loadingIconPos.transform);

		// Stored under the current type; callers pass only replies for the current type.
		helpModelList [currentHelpType] = helpList;
		UpdateView ();
	}

	void StoreHelpModelList (BalloonCargoModel.HelpType helpType, List<BalloonHelpModel> helpList)
	{
		// A reply for a tab that is no longer shown is cached without redrawing.
		if (helpType != currentHelpType) {
			// Cached under its own key without drawing, so switching to that tab later shows it
			// without a new request.
			helpModelList [helpType] = helpList;
			return;
		}
		SetupHelpModelList (helpList);
	}

	/// <summary>
	/// 友達の手伝ってほしい荷物をロードする
	/// </summary>
	public void OnLoadFriends ()
	{
		currentHelpType = BalloonCargoModel.HelpType.FriendHelp;
		LoadHelps ();
	}

	/// <summary>
	/// 世界中の手伝ってほしい荷物をロードする
	/// </summary>
	public void OnLoadGlobal ()
	{
		currentHelpType = BalloonCargoModel.HelpType.GlobalHelp;
		LoadHelps ();
	}
}
