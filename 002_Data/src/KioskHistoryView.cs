/*
 * Lists the player's kiosk purchase history. It fetches the records from the kiosk API, then shows
 * either an empty placeholder or a recycling scroll view whose rows are KioskHistoryItem
 * instances. Rows recycled during scrolling are rebound to the record at the reported index.
 * Blocking a buyer refetches the list and reloads the scroll view with the new count, and a row's
 * visit button leads through avatar selection to visiting that buyer.
 */
using System.Collections.Generic;
using UnityEngine;
using UniPromise;
using Model;


public class KioskHistoryView : BaseUI
{
	[SerializeField]
	private Prefab itemPrefab;

	[SerializeField]
	private GameObject emptyContent;

	[SerializeField]
	private GameObject scrollContent;

	[SerializeField]
	private UIRollScrollView scrollView;

	[SerializeField]
	private GameObject grid;

	[SerializeField]
	private UIScrollBar scrollBar;

	[SerializeField]
	private UILabel title;

	private List<Data.KioskPurchaseHistory> history;

	public void Initialize()
	{
		title.text = Localization.Format("Kiosk.HistoryView.Title", Game.User.Nickname);

		// Both panels stay hidden until the request completes, so nothing shows while loading.
		scrollContent.SetActive(false);
		emptyContent.SetActive(false);

		// 通信開始
		Api.KioskApi.KioskPurchaseHistory().WithLock(UIManager.LockType.Normal).Done(
			history =>
			{
				// The first Done stores the fetched list, and the second, which runs after it,
				// builds the view from that list.
				this.history = history;
			}).Done(_ =>
			{
				InitializeView();
			}).AddTo(this);
	}

	/// <summary>
	/// 表示を初期化
	/// </summary>
	private void InitializeView()
	{
		if (this.history == null || this.history.Count <= 0)
		{
			this.SetEmptyContent(true);
		}
		else
		{
			this.SetEmptyContent(false);
			InitializeScrollView();
		}
	}

	/// <summary>
	/// スクロールビューを初期化
	/// </summary>
	private void InitializeScrollView()
	{
		Util.DeleteAllChildren(grid.transform);

		// スクロールコンテンツの生成
		List<GameObject> gridContents = scrollView.Initialize(history.Count, itemPrefab.gameObject, 6);
		for (int i = 0; i < gridContents.Count; i++)
		{
			KioskHistoryItem item = gridContents[i].GetComponent<KioskHistoryItem>();
			item.Initialize(history[i]);
			item.onVisitNeighbor = OnVisitNeighbor;
			item.onBlock = OnBlock;
		}
		// Recycled rows are rebound in OnCirculateItem, which indexes whatever history list is
		// current.
		scrollView.onUpdateItem = OnCirculateItem;
		scrollView.ResetPosition();
		scrollBar.value = 0; // ボタン生成後にスクロールバーの初期化
	}

	/// <summary>
	/// 循環スクロール時の表示を更新
	/// </summary>
	/// <param name="number">新規非表示領域に出現するスクロールコンテンツ、その更新順の番号</param>
	private void OnCirculateItem(int number, GameObject item)
	{
		KioskHistoryItem shopItem = item.GetComponent<KioskHistoryItem>();
		shopItem.Initialize(history[number]);
	}

	/// <summary>
	/// 表示を再取得して初期化
	/// </summary>
	private void ResetView()
	{
		Api.KioskApi.KioskPurchaseHistory().WithLock(UIManager.LockType.Normal).Done(
			history =>
			{
				this.history = history;
			}).Done(_ =>
			{
				if (this.history == null || this.history.Count <= 0)
				{
					this.SetEmptyContent(true);
				}
				else
				{
					this.SetEmptyContent(false);
					// Reload takes only the new count, and rows keep the handlers set in
					// InitializeScrollView.
					scrollView.Reload(this.history.Count);
				}
			}).AddTo(this);
	}

	private void SetEmptyContent(bool active)
	{
		this.emptyContent.SetActive(active);
		this.scrollContent.SetActive(!active);
	}

	public void OnVisitNeighbor(int id)
	{
		// アバター欄がMAXならビジット押させない
		if (SingletonBehaviour<AvatarManager>.Instance.IsCapacityOver && SingletonBehaviour<AvatarManager>.Instance.IsPossibleMarriage)
		{
			ButlerMessagePopup.Generate(Localization.Get("ButlerMessagePopup.MyHouseInventoryMax"), () =>
			{
				OpenAvatarMenu(id);
			});
		}
		else
		{
			OpenAvatarMenu(id);
		}
	}

	private void OpenAvatarMenu(int id)
	{
		SingletonBehaviour<AvatarManager>.Instance.SelectAvatarForOtherTerritory((AvatarModel avatar) =>
		{
			// Once an avatar is chosen, the visit achievement is recorded and the visit to the
			// buyer's user ID starts.
			IngameController.Instance.Achieve(MstAchievement.Categories.VisitNeighbor);
			IngameController.Instance.VisitFriend(avatar, id);
		});
	}

	private void OnBlock(int id)
	{
		// 通信開始
		Api.KioskApi.Block(id).WithLock(UIManager.LockType.Transparent).Done(_ =>
		{
			ResetView();
		}).AddTo(this);
	}

	public void OnBackButton()
	{
		// 画面を戻る
		this.navigation.PopUI();
	}
}
