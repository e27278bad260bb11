/*
 * A selection window for explorers sent on a facility quest, built on the avatar selector with at
 * most five picks. Initialize clears each explorer's tool flag and reads how many tools of the
 * facility's kind the user owns. It picks the tool icon and then hands the avatars to the base
 * window. Items are matched back to their explorer models by Avatar, and ticking a tool box
 * adjusts a running count against the owned amount. The decide button turns the selected avatars
 * back into explorer models for onQuestDecide.
 */
using System.Collections.Generic;
using UnityEngine;
using Model;


public class ExplorerSelectWindow : AvatarSelectWindow
{
	[SerializeField] private UI2DSprite useItemIcon;
	[SerializeField] private UILabel useItemNumLebel;
	[SerializeField] private Sprite hammer;
	[SerializeField] private Sprite gun;
	[SerializeField] private Sprite fishingRod;

	private Sprite avatarUseItemIcon;

	/// <summary>
	/// This list is the source for every Avatar-to-model lookup in this window.
	/// </summary>
	private List<FacilityModel.Explorer> explorerModels;
	private int toolItemAmount;
	/// <summary>
	/// Checked tool boxes add one and unchecked ones subtract one. The count may go above
	/// toolItemAmount, and the label then gets the color prefix.
	/// </summary>
	private int useItemNum;


	public System.Action<List<FacilityModel.Explorer>> onQuestDecide;


	public void Initialize(string title, List<FacilityModel.Explorer> sortedList, MstFacility mstFacility)
	{
		List<AvatarModel> avatars = new List<AvatarModel>();
		explorerModels = sortedList;
		foreach (var model in sortedList)
		{
			model.useTool = false;	// ツールフラグ初期化
			avatars.Add(model.Avatar);
		}
		int itemId = FacilityModel.Explorer.ToolItemId(mstFacility.Id);
		ItemModel itemModel = Game.User.Items.FindByMstID(itemId);
		toolItemAmount = itemModel.amount;

		// Categories other than these three keep whatever sprite the icon already had.
		switch(mstFacility.Category)
		{
			case FacilityCategory.Mine: useItemIcon.sprite2D = hammer; break;
			case FacilityCategory.Mountain: useItemIcon.sprite2D = gun; break;
			case FacilityCategory.Sea: useItemIcon.sprite2D = fishingRod; break;
		}

		// アイテムの画像をロード
		SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(itemModel.Mst.ImagePath, sprite =>
		{
			avatarUseItemIcon = sprite;
		});

		UpdateUseItemNumLevel();
		ReceiveSettings(title, DisplayNumType.Vitality, avatars, mstFacility, 5);
		SetMaxAvatar(5);
	}

	public override void Close(bool animation)
	{
		base.Close(animation);
	}

	protected override void GenerateItem()
	{
		base.GenerateItem();
		foreach(var item in itemList)
		{
			ExplorerSelectItem eItem = item.GetComponent<ExplorerSelectItem>();
			var model = explorerModels.Find(e => e.Avatar == item.avatar);

			eItem.Initialize(model, avatarUseItemIcon);
			eItem.onCheckBox = OnUseItemCheckBox;
		}
	}

	/// <summary>
	/// 決定ボタン
	/// </summary>
	public void OnDecideButtonTap()
	{
		// Deciding with no avatar selected does nothing.
		if (selectAvatars.Count <= 0) return;
		var models = new List<FacilityModel.Explorer>();
		foreach(var avatar in selectAvatars)
		{
			var model = explorerModels.Find(e => e.Avatar == avatar);
			models.Add(model);
		}
		if (onQuestDecide != null)
			onQuestDecide (models);
	}

	protected override void OnTapAvatar(AvatarSelectItem selectItem)
	{
		// Once the maximum is reached, only taps that deselect an avatar get through.
		if (IsSelectMax && ! selectItem.IsSelect) return;

		base.OnTapAvatar(selectItem);
		var item = selectItem.GetComponent<ExplorerSelectItem>();
		// The selection state is read after base.OnTapAvatar has run.
		bool isSelect = selectItem.IsSelect;
		if (isSelect)
			item.OnSelectQuestAvatar(true);
		else
			item.OnSelectQuestAvatar(false);
	}

	/// <summary>
	/// 初期設定
	/// </summary>
	protected override void InitItem(AvatarSelectItem item, int avatarIndex)
	{
		base.InitItem(item, avatarIndex);
		var model = explorerModels.Find(e => e.Avatar == item.avatar);
		var eItem = item.GetComponent<ExplorerSelectItem>();
		eItem.UpdateSelectIcon(model);
	}

	/// <summary>
	/// ツール使用のチェック有効・無効
	/// </summary>
	public void OnUseItemCheckBox(bool enabled)
	{
		// For example, checking two boxes and then unchecking one leaves the count at 1.
		useItemNum += (enabled) ? 1 : -1;
		UpdateUseItemNumLevel();
	}

	/// <summary>
	/// ツール使用数の表示を更新
	/// </summary>
	private void UpdateUseItemNumLevel()
	{
		string color = string.Empty;
		if (useItemNum > toolItemAmount) color = "[FF0000]";
		useItemNumLebel.text = Localization.Format("ExplorerSelectWindow.UseItemAmount", color, useItemNum, toolItemAmount);
	}
}
