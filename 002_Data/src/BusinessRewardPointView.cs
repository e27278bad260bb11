/*
 * Shows the point-tier rewards of a business event in a scroll list and grants a tier's reward
 * when its receive button is used. InitializeView stores the claimed ids and current points, then
 * keeps only the Point rewards and fills the first visible cells. The scroll view later calls
 * InitForItemAtIndex to refill recycled cells, using the same completion and received checks.
 * OnReceive asks BusinessRewardModel to record the claim and, once that succeeds, grants the first
 * reward kind that is set, with a flying icon. Cell taps and presses are forwarded through the
 * public callbacks.
 */
using Model;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BusinessRewardPointView : BaseUI
{
	/// <summary>
	/// Panel depth given to each reward's homing icon in SetHomingEffect.
	/// </summary>
	private const int FacilityReapUIPanelDepth = 580;
	/// <summary>
	/// Passed to the scroll view as its display count for the cells it lays out.
	/// </summary>
	private const int DisplayCount = 8;
	[SerializeField]
	private Prefab itemPrefab;
	[SerializeField]
	private UIMultiColumnRollScrollView scrollView;
	[SerializeField]
	private UIGrid grid;
	[SerializeField]
	private UILabel point;
	[SerializeField]
	private ApparelPressDetector[] pressDetectors;

	/// <summary>
	/// Every cell set up so far, used by HideSelectIcon to clear selection marks across the list.
	/// </summary>
	private List<BusinessRewardPointListItem> pointListItems = new List<BusinessRewardPointListItem>();
	public Action<BusinessRewardItemBase> onItemClick;
	public Action<BusinessRewardItemBase> onItemLongPress;
	public Action onItemPressUp;
	public Action onItemDrag;
	public Action<ApparelPressDetector, bool> onPressOther;
	private List<EvtBusinessReward> pointRewards = new List<EvtBusinessReward>();
	/// <summary>
	/// Last tapped cell; tapping a different one hides this one's selection icon first.
	/// </summary>
	private BusinessRewardItemBase currentListItem;
	/// <summary>
	/// Reward ids already claimed. The caller's list is kept by reference, so ids appended in
	/// OnReceive also appear in it.
	/// </summary>
	private List<int> receivedItemIndexList;
	private int businessPoint;

	// 初期化
	public void InitializeView(EvtBusiness evt, List<int> receivedIndexList, BusinessRewardModel.CurrentState currentState)
	{
		receivedItemIndexList = receivedIndexList;
		// Points must be stored before GenerateItems, since each cell's completion check compares
		// against businessPoint.
		businessPoint = currentState.businessPoint;
		point.text = businessPoint.ToString();

		GenerateItems(evt);

		foreach (var detector in pressDetectors)
		{
			detector.onPressed = OnPressOther;
		}
	}

	// アイテム生成
	private void GenerateItems(EvtBusiness evt)
	{
		pointListItems.Clear();
		pointRewards.Clear();
		foreach (var reward in evt.rewards)
		{
			// Only Point-category rewards are kept, in the order evt.rewards lists them.
			if (reward.category == EvtBusinessReward.Category.Point)
			{
				pointRewards.Add(reward);
			}
		}
		SetupScrollView();
	}

	// ListViewをセットアップ
	private void SetupScrollView()
	{
		// An empty GameObject is handed to the scroll view as the cell template and destroyed
		// right after. The item prefab is then instantiated into each returned cell.
		var itemObject = new GameObject();
		List<GameObject> displayGameObjects = scrollView.Initialize(pointRewards.Count, itemObject, DisplayCount);
		UnityEngine.Object.Destroy(itemObject);

		// Only cells that both exist and have a reward get filled: with 3 rewards and 8 cells,
		// cells 0 to 2 get items.
		for (int i = 0; i < Mathf.Min(pointRewards.Count, displayGameObjects.Count); i++)
		{
			var reward = pointRewards[i];
			var listItem = itemPrefab.InstantiateTo<BusinessRewardPointListItem>(displayGameObjects[i].transform);
			if (reward.category == EvtBusinessReward.Category.Point)
			{
				InitializeListItem(reward, listItem, i);
			}
		}

		grid.Reposition();
		grid.repositionNow = true;
		scrollView.ResetPosition();
		// Registered after the first fill, so later refills of recycled cells go through
		// InitForItemAtIndex.
		scrollView.onUpdateItem = InitForItemAtIndex;
	}

	// ListItem初期化処理
	private void InitializeListItem(EvtBusinessReward reward, BusinessRewardPointListItem listItem, int index)
	{
		// A tier is reached when points meet its threshold: with a point of 500, 620 points gives
		// true and 499 gives false. A null threshold is never reached.
		bool isComplete = reward.point != null && businessPoint >= (int)reward.point;
		// Received state is looked up by reward id, not by list position.
		bool isReceive = receivedItemIndexList.IndexOf(reward.id) != -1;

		// Names cells by position, e.g. index 7 gives item007.
		listItem.gameObject.name = $"item{index:000}";
		listItem.Initialize(reward);
		listItem.onItemClick = OnItemClick;
		listItem.onItemLongPress = OnItemLongPress;
		listItem.onItemPressUp = OnItemPressUp;
		listItem.onItemDrag = OnItemDrag;
		listItem.onReceive = OnReceive;
		listItem.IsReceive = isReceive;
		listItem.CheckComplete(isComplete);

		pointListItems.Add(listItem);
	}

	// スクロールビュー初期化
	private void InitForItemAtIndex(int index, List<Transform> transforms)
	{
		// Slot i shows reward index + i. With index 8, three slots and 10 rewards, the slots show
		// rewards 8 and 9 and the third slot is hidden.
		for (int i = 0; i < transforms.Count; i++)
		{
			var listIndex = index + i;

			// The true argument includes inactive children, so a cell hidden on an earlier pass
			// can still be found and reused.
			var listItems = transforms[i].GetComponentsInChildren<BusinessRewardPointListItem>(true);
			if (listIndex < pointRewards.Count && listItems.Length > 0)
			{
				transforms[i].gameObject.SetActive(true);
				var item = pointRewards[listIndex];
				var listItem = listItems[0];

				// As in InitializeListItem, a tier with no point threshold never counts as reached.
				bool isComplete = item.point != null && businessPoint >= (int)item.point;
				bool isReceive = receivedItemIndexList.IndexOf(item.id) != -1;

				listItem.gameObject.name = $"item{listIndex:000}";
				listItem.Initialize(item);
				listItem.onItemClick = OnItemClick;
				listItem.onItemLongPress = OnItemLongPress;
				listItem.onItemPressUp = OnItemPressUp;
				listItem.onItemDrag = OnItemDrag;
				listItem.onReceive = OnReceive;
				listItem.IsReceive = isReceive;
				listItem.CheckComplete(isComplete);

				pointListItems.Add(listItem);
			}
			else
			{
				transforms[i].gameObject.SetActive(false);
			}
		}
	}

	// 受け取る
	private void OnReceive(BusinessRewardPointListItem listItem)
	{
		// The grant runs only in Done, after the model call succeeds, with UIManager's Transparent
		// lock held while it is pending.
		BusinessRewardModel.Receive(listItem.EvtId).WithLock(UIManager.LockType.Transparent).Done(_ =>
		{
			// Rewardします。
			var rewards = Game.Evt.business.rewards.Find(item => item.id == listItem.EvtId);

			// Reward kinds are checked in the order decoration, item, money, crystal, and only the
			// first that is set is granted. A reward with none set grants nothing but is still
			// marked received below.
			var decorationFacilityId = rewards.mstDecorationFacilityId;
			if (decorationFacilityId != null)
			{
				GainDecoration(listItem, rewards);
			}
			else
			{
				var mstItemId = rewards.mstItemId;
				if (mstItemId != null)
				{
					GainItem(listItem, rewards);
				}
				else
				{
					var moneyReward = rewards.money;
					if (moneyReward != null)
					{
						GainMoney(listItem, rewards);
					}
					else
					{
						var crystalReward = rewards.crystal;
						if (crystalReward != null)
						{
							GainCrystal(listItem, rewards);
						}
					}
				}
			}

			// Recording the id and calling CheckComplete(true) switches the cell to its received
			// state without rebuilding the list.
			receivedItemIndexList.Add(rewards.id);
			listItem.IsReceive = true;
			listItem.CheckComplete(true);
		});
	}

	/** 家具の獲得 */
	private void GainDecoration(BusinessRewardPointListItem listItem, EvtBusinessReward reward)
	{
		HomingIcon homingDecorationIcon = null;
		Vector3 startWorldPosition = Vector3.zero;
		// A null amount counts as 0, and the icon starts from the world origin.
		var count = reward.amount ?? 0;
		var decorationId = reward.mstDecorationFacilityId ?? 0;
		SingletonBehaviour<FacilityManager>.Instance.AddPresentDecoration(decorationId, count);
		var shopStorage = MstShop.FindByFacilityID(decorationId);
		homingDecorationIcon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingDecorationIcon(
		    startWorldPosition,
		    shopStorage.ImagePath,
		    count);
		SetHomingEffect(homingDecorationIcon);
		// Records the shop entry, then refreshes the in-game shop menu.
		ShopStorage.Record(shopStorage);
		IngameController.Instance.IngameUIRoot.Shop.UpdateMenuItem();
	}

	/** アイテムを獲得 */
	private void GainItem(BusinessRewardPointListItem listItem, EvtBusinessReward reward)
	{
		HomingIcon homingDecorationIcon = null;
		Vector3 startWorldPosition = Vector3.zero;
		var count = reward.amount ?? 0;
		var itemId = reward.mstItemId ?? 0;
		MstItem mstItem = MstItem.FindById(itemId);
		// Costume-pattern items fly an apparel icon and all others a product icon.
		if (mstItem.IsCostumePattern)
		{
			homingDecorationIcon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingApparelIcon(
				startWorldPosition,
				MstItem.FindById(itemId),
				count);
		}
		else
		{
			homingDecorationIcon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingProductIcon(
			    startWorldPosition,
			    MstItem.FindById(itemId),
			    count);
		}

		// The item is added to the user's inventory after the icon is created; a null amount adds
		// 0.
		Game.User.Items.ObtainItem(itemId, count);
		SetHomingEffect(homingDecorationIcon);
	}

	/** 資金を獲得 */
	private void GainMoney(BusinessRewardPointListItem listItem, EvtBusinessReward reward)
	{
		HomingIcon homingDecorationIcon = null;
		Vector3 startWorldPosition = Vector3.zero;
		var count = reward.money ?? 0;
		// Added straight to the user's money; a null money value adds 0.
		Game.User.Money += count;
		homingDecorationIcon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingMoneyIcon(startWorldPosition, count);
		SetHomingEffect(homingDecorationIcon);
	}

	/** スタジオストーンを獲得 */
	private void GainCrystal(BusinessRewardPointListItem listItem, EvtBusinessReward reward)
	{
		HomingIcon homingDecorationIcon = null;
		Vector3 startWorldPosition = Vector3.zero;
		var count = reward.crystal ?? 0;
		// Added straight to the user's crystal count; a null crystal value adds 0.
		Game.User.Crystal += count;
		homingDecorationIcon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingCrystalIcon(startWorldPosition, count);
		SetHomingEffect(homingDecorationIcon);
	}

	/** 入手した報酬のホーミングエフェクトをセットアップ */
	private void SetHomingEffect(HomingIcon icon)
	{
		// Sets the icon's panel depth, then instantiates the shared UIEffFollow effect prefab
		// under the icon.
		icon.FacilityPanel.depth = FacilityReapUIPanelDepth;
		Util.InstantiateTo(icon.gameObject, SharedPrefab.Find("UIEffFollow"));
	}

	/** Itemを押して離した時の処理 */
	private void OnItemPressUp()
	{
		if (onItemPressUp != null)
		{
			onItemPressUp();
		}
	}

	/** Itemをドラッグの処理 */
	private void OnItemDrag()
	{
		if (onItemDrag != null)
		{
			onItemDrag();
		}
	}

	/** Minitemをタップ*/
	private void OnItemClick(BusinessRewardItemBase item)
	{
		// Hides the previous cell's mark only when a different cell is tapped, so tapping the same
		// cell again keeps it selected.
		if (currentListItem != null && currentListItem != item)
		{
			currentListItem.HideSelectIcon();
		}

		currentListItem = item;

		if (onItemClick != null)
		{
			onItemClick(item);
		}
	}

	/** ItemLongタップ*/
	private void OnItemLongPress(BusinessRewardItemBase item)
	{
		if (onItemLongPress != null)
		{
			onItemLongPress(item);
		}
	}

	public void HideSelectIcon()
	{
		foreach (var pointListItem in pointListItems)
		{
			pointListItem.HideSelectIcon();
		}
	}

	/// <summary>
	/// A press on any of the detectors clears every selection mark and closes the color picker of
	/// the BusinessRewardView above this view. The detector and the press state are not read.
	/// </summary>
	public void OnPressOther(ApparelPressDetector detector, bool isPressed)
	{
		HideSelectIcon();
		GetComponentInParent<BusinessRewardView>().CloseColorPicker();
	}
}
