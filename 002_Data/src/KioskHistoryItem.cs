/*
 * Fills one row of the kiosk purchase history from a KioskPurchaseHistory record: the buyer's
 * avatar, name, time since last access, rank and friend badges, plus the purchased product with
 * its amount, its price and a friend-only marker. The product shows either as a costume with a
 * gender icon or as an item, chosen by whether the record carries a costume color ID. The row
 * keeps the record so that its two buttons can pass the buyer's user ID to the onVisitNeighbor and
 * onBlock handlers set by its owner.
 */
using UnityEngine;
using System;
using Model;

public class KioskHistoryItem : MonoBehaviour
{
	/**
	 * LeftContent
	 */
	[SerializeField]
	[Header("LeftContent")]
	private UIAvatarView avatarView;

	/**
	* CentorContent
	*/
	[Header("CentorContent")]
	[SerializeField]
	private UILabel purchaseUserLabel;

	[SerializeField]
	private UILabel lastAccessLabel;

	[SerializeField]
	private UILabel purchaseUserRankLabel;

	[SerializeField]
	private GameObject friendContent;

	[SerializeField]
	private GameObject tuguFriend;

	[SerializeField]
	private GameObject realFriend;

	[SerializeField]
	private GameObject doubleFriend;

	/**
	 * RightContent
	 */
	[SerializeField]
	[Header("RightContent")]
	private InventoryItem itemIcon;

	[SerializeField]
	private InventoryCostume costumeIcon;

	[SerializeField]
	private GameObject maleIcon;

	[SerializeField]
	private GameObject FemaleIcon;

	[SerializeField]
	private UILabel moneyLabel;

	[SerializeField]
	private GameObject friendOnlyIcon;

	private Data.KioskPurchaseHistory history;

	public Action<int> onVisitNeighbor;

	public Action<int> onBlock;

	public void Initialize(Data.KioskPurchaseHistory history)
	{
		this.history = history;

		// アイコン
		Util.DeleteAllChildren(avatarView.transform);
		// Existing avatar children are deleted first, so a row initialized again does not stack
		// avatars.
		avatarView.Load(history.HeadAvatar);

		// ユーザー名
		purchaseUserLabel.text = Localization.Format("User.FamilyName", history.purchaseUserNickname);

		// 最終アクセス
		int time = GameTimeHelper.SubtractSeconds(GameTime.Now, history.purchaseUserlLastAccessedAt);
		// The seconds elapsed from the buyer's last access to now are turned into approximate
		// text.
		lastAccessLabel.text = GameTimeHelper.GetAboutTimeText(time);

		// 勲章
		MstRank rank = Game.Mst.Ranks.Find(i => i.Id == history.purchaseUserRankId);
		purchaseUserRankLabel.text = MstRankDecorator.RankText(rank);

		// フレンドアイコン
		friendContent.SetActive(history.isRealFriend || history.isGameFriend);
		if (history.isRealFriend && history.isGameFriend)
		{
			doubleFriend.SetActive(true);
			tuguFriend.SetActive(false);
			realFriend.SetActive(false);
		}
		else
		{
			doubleFriend.SetActive(false);
			tuguFriend.SetActive(history.isGameFriend);
			realFriend.SetActive(history.isRealFriend);
		}

		// 商品
		MstProduct product = Game.Mst.Products.Find(i => i.Id == history.mstProductId);

		// 衣装
		if (history.mstCostumeColorId.HasValue)
		{
			// 衣装
			MstCostume mstCostume = Game.Mst.Costumes.Find(i =>  i.Id == product.MstCostume.Id);
			
			// 衣装カラー
			MstCostumeColor mstCostumeColor = mstCostume.Colors.Find(i => i.Id == history.mstCostumeColorId);

			// 男性かどうか
			bool isMale = mstCostume.Gender == AvatarModel.Gender.Male;

			// 衣装アイコン
			costumeIcon.UpdateView(mstCostume, mstCostumeColor, history.amount);

			// 性別アイコン
			maleIcon.SetActive(isMale);
			FemaleIcon.SetActive(!isMale);

			// 衣装アイテムの表示
			costumeIcon.gameObject.SetActive(true);
			// One row holds both icon slots, so the costume icon is shown and the item icon
			// disabled.
			itemIcon.SetEnable(false);
		}
		// アイテム
		else
		{
			// Looks the item up in the current player's inventory, not the buyer's, to build the
			// icon; an item the player no longer holds gets a zero-amount model.
			ItemModel item = Game.User.Items.FindByMstID(product.MstItem.Id);

			// アイテムアイコン
			itemIcon.Initialize(item);
			// The amount label is overwritten with the purchased amount from the record, not the
			// amount in the inventory model.
			itemIcon.SetAmountLabelText(history.amount.ToString());

			// 性別アイコン
			maleIcon.SetActive(false);
			FemaleIcon.SetActive(false);

			// アイテムアイコンの表示
			costumeIcon.gameObject.SetActive(false);
			itemIcon.SetEnable(true);
		}

		// 値段
		moneyLabel.text = history.price.ToString();

		friendOnlyIcon.SetActive(history.isFriendOnly);
	}

	public void OnVisitNeighborButton()
	{
		// Both buttons do nothing while their handler is unset.
		if (onVisitNeighbor != null)
		{
			onVisitNeighbor(this.history.purchaseUserId);
		}
	}

	public void OnBlockButton()
	{
		if (onBlock != null)
		{
			onBlock(this.history.purchaseUserId);
		}
	}
}
