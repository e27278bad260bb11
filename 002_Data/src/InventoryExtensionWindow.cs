/*
 * Shows what a facility's next capacity expansion needs, with one grid entry per required
 * ingredient built from the player's items. On the expand button it either confirms a normal
 * expansion or, when any ingredient is short, opens a shortage dialog that offers a crystal-paid
 * expansion. Initialize must run first, because it stores the facility, inventory and callbacks
 * that UpdateView and onExpandButton read. After a successful expansion of either kind the window
 * navigates back and then runs the stored expansion callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniPromise;
using UniRx;
using Data;
using Model;


public class InventoryExtensionWindow : WindowUI
{
	// 必要なアイテムのプレファブ

	[SerializeField]
	private Prefab inventoryItemPrefab;

	// 必要なアイテムのグリッド

	[SerializeField]
	private UIGrid grid;

	// 文章ラベル

	[SerializeField]
	private UILabel messageLabel;

	// 拡張ボタン

	[SerializeField]
	private UIButton expandButton;

	// 施設

	private FacilityModel facility;

	// インベントリ

	private ItemCollection inventory;

	// 拡張コールバック

	private Action expandCallback;

	// クリスタルのアクション

	public Action onUseCrystalExpansion;

	//---------------------------------------------
	// Public
	//---------------------------------------------
	public void Initialize(FacilityModel facility, Action onExpanded, Action onUseCrystalExpansion = null)
	{
		// インベントリは保存しておく
		this.inventory = Game.User.Items;
		this.facility = facility;

		this.expandCallback = onExpanded;

		this.onUseCrystalExpansion = onUseCrystalExpansion;

		// With a next expansion, the message shows the capacity after it; for example, Capacity 50
		// with SizeIncrease 10 gives 60.
		if (facility.NextExpansion != null)
		{
			int nextCapacity = facility.Capacity + facility.NextExpansion.SizeIncrease;
			messageLabel.text = Localization.Format("InventoryExtensionWindow.CanNextExpansion.Message", facility.MstFacility.Name, nextCapacity);
		}
		else
		{
			messageLabel.text = Localization.Format("InventoryExtensionWindow.CannotNextExpansion.Message", facility.MstFacility.Name);

			// The grey color only marks the button visually; blocking clicks is done by the
			// collider change below.
			expandButton.defaultColor = Color.grey;

			// 拡張出来ないのでコライダーを無くす
			BoxCollider c = expandButton.GetComponent<Collider>() as BoxCollider;
			c.size = Vector3.zero;
		}

		// UpdateView returns at once when there is no next expansion, so only the expandable case
		// fills the grid.
		UpdateView();
	}

	public void UpdateView()
	{
		var expansion = facility.NextExpansion;
		if (expansion == null)
		{
			return;
		}

		// Each ingredient gets a new entry instantiated under the grid, and entries already in the
		// grid are not removed here, so each call adds another set.
		foreach (var ingredient in expansion.Ingredients)
		{
			ItemModel item = inventory.FindByMstID(ingredient.MstItemId);
			ExtensionInventoryItem e = Util.InstantiateTo<ExtensionInventoryItem>(grid.gameObject, inventoryItemPrefab);
			// Entry objects are named by the item master ID padded to four digits, so 7 becomes
			// 0007.
			e.gameObject.name = String.Format("{0:0000}", item.mstItemId);
			e.Initialize(item, ingredient.Amount, facility.mstFacilityId);
			// Every entry shares the crystal-expansion action passed to Initialize, which may be
			// null.
			e.onUseCrystal = onUseCrystalExpansion;
		}
		grid.Reposition();
	}

	public void onInventoryBack()
	{
		if (navigation != null)
		{
			navigation.Back();
		}
	}

	public void onExpandButton()
	{
		// ダイアログに渡すデータ。
		Dictionary<ItemModel, int> data = new Dictionary<ItemModel, int>();
		string buildingMstName = facility.MstFacility.Name;
		// NextExpansion is read without a null check here. Only ingredients the player holds fewer
		// of than required go into the dialog data, mapped to the required amount; for example,
		// holding 3 of a required 5 adds that item with 5.
		foreach (var ingredient in facility.NextExpansion.Ingredients)
		{
			// 持っているアイテム
			var item = inventory.FindByMstID(ingredient.MstItemId);
			if (item.amount < ingredient.Amount)
			{
				data.Add(item, ingredient.Amount);
			}
		}

		// 不足アイテムが>0なら不足ダイアログ、それ以外ならOKダイアログ
		if (data.Count > 0)
		{
			// 拡張クリスタル発動
			var window = ShortageItemDialog.Generate(Localization.Get("ShortageItemDialog.Notice"),
				Localization.Get("InventoryExtensionWindow.ShortageItemDialog.OK"),
				Localization.Get("InventoryExtensionWindow.ShortageItemDialog.Cancel"),
				data);
			// Choosing crystals records the achievement, then requests the crystal expansion; when
			// it resolves, applyMethod receives the dialog's needed crystal amount, and then the
			// window goes back and the expansion callback runs.
			window.onUseCrystal = (applyMethod) => {
				IngameController.Instance.Achieve(Model.MstAchievement.Categories.ExpandFacility, 1, facility.mstFacilityId);
				facility.ExpandWithCrystal (inventory).WithLock (UIManager.LockType.Normal).Done (_ => {
					applyMethod(window.NeedCrystalAmount, Vector3.zero);
					navigation.Back ();
					expandCallback ();
				}).AddTo (this);
			};
		}
		else
		{
			var confirmWindow = ConfirmWindow.GenerateYesNo(Localization.Format("InventoryExtensionWindow.ConfirmWindow.Text", buildingMstName));
			// With every ingredient on hand, OK on the yes/no confirmation runs the item-consuming
			// expansion.
			confirmWindow.onOK = (d) => {
				// アイテム拡張アチーブメント発報
				IngameController.Instance.Achieve(Model.MstAchievement.Categories.ExpandFacility, 1, facility.mstFacilityId);
				this.facility.Expand(inventory).WithLock(UIManager.LockType.Normal).Done(_ =>
				{
					this.navigation.Back();
					this.expandCallback();
				}).AddTo(this);
			};
		}
	}

	/// <summary>
	/// Runs the same steps as the confirmation's OK handler: the achievement, the locked Expand
	/// request, then back navigation and the expansion callback.
	/// </summary>
	private void fnd(ConfirmWindow d)
	{
		// アイテム拡張アチーブメント発報
		IngameController.Instance.Achieve(Model.MstAchievement.Categories.ExpandFacility, 1, facility.mstFacilityId);
		this.facility.Expand(inventory).WithLock(UIManager.LockType.Normal).Done(_ =>
		{
			this.navigation.Back();
			this.expandCallback();
		}).AddTo(this);
	}
}
