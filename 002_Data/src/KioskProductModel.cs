/*
 * Represents one basket slot of a kiosk, holding an item or a costume with its amount, price and
 * sale state. The status properties derive from these fields. A slot is exhibited while it has an
 * ID and a nonzero amount, and sold once a player has purchased it. It counts as NPC-sold when its
 * stored NPC purchase time has arrived. Exhibition and Purchase call the kiosk API and, on
 * success, copy back the sale fields those checks read. Collect clears the slot locally. Listing
 * and dumping products are static calls that need no instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniPromise;
using Model;

/// <summary>
/// ならびの商品モデル
/// </summary>
public class KioskProductModel : BaseModel
{
    //MARK: - Constants
    public static readonly int ExhibitionItemAmountMin = 1;
    /// <summary>
    /// Together with ExhibitionItemAmountMin, this gives the range 1 to 10 for an exhibited amount.
    /// </summary>
    static readonly int exhibitionItemAmountMax = 10;
    public static int ExhibitionItemAmountMax
    {
        get
        {
            return exhibitionItemAmountMax;
        }
    }

    //MARK: - Properties
    public int basketNumber;

    public int mstItemId;

    public int mstCostumeId;

    public int mstCostumeColorId;

    public int amount;

    public int price;

    public bool friendOnly;

    public bool purchased;

    public string purchasedUserName;

    public string npcPurchasedAt;

    //MARK: - Initializer
    public KioskProductModel() {
        purchased = false;
    }

    //MARK: - Methods
    public bool IsItemType
    {
        get
        {
			return mstItemId != 0;
        }
    }

    public bool IsCostumeType
    {
        get
        {
			return mstCostumeId != 0;
        }
    }

    public bool IsExhibit
    {
        get
        {
            // An ID alone is not enough: a slot with amount 0 counts as empty.
            return (mstItemId != 0 || mstCostumeId != 0) && amount != 0;
        }
    }

    public bool IsSold
    {
        get
        {
            return purchased;
        }
    }

    public bool IsNpcSold
    {
        get
        {
            // A player purchase takes priority, and a slot with no NPC time is never NPC-sold.
            // Otherwise the slot counts as NPC-sold while it is still exhibited and the current
            // game time is no longer earlier than the stored time.
            if (purchased) return false;
            if (npcPurchasedAt == null) return false;
            return IsExhibit &&!(GameTime.Compare(GameTime.Now, GameTime.Parse(npcPurchasedAt)) < 0);
        }
    }

    public int SellPrice
    {
        get
        {
            return price;
        }
    }

    /// <summary>
    /// 商品ラインナップを取得
    /// </summary>
    public static Promise<List<KioskProductModel>> Index(int userId)
    {
        return Api.KioskApi.Index(userId);
    }

    /// <summary>
    /// 商品を出品
    /// </summary>
    public Promise<KioskProductModel> Exhibition(bool friendOnly)
    {
        return Api.KioskApi.Exhibition(this, friendOnly).Done(k => {
            // Only the NPC purchase time is taken from the server's reply; the other fields of
            // this instance stay as they were.
            npcPurchasedAt = k.npcPurchasedAt;
        });
    }

    /// <summary>
    /// 購入済みにする
    /// </summary>
    public Promise<UniRx.Unit> Purchase(string userName)
    {
        return Api.KioskApi.Purchase(this, userName).Done(_ => {
            // Clearing the NPC time makes IsNpcSold false for this slot from then on.
            this.purchased = true;
            this.purchasedUserName = userName;
            this.npcPurchasedAt = null;
        });
    }

    /// <summary>
    /// 回収する
    /// </summary>
    public void Collect()
    {
        // The API call is not awaited, and the slot is cleared locally at once. basketNumber is
        // kept, so the emptied slot keeps its position.
        Api.KioskApi.Collect(this);
        mstItemId = 0;
        mstCostumeId = 0;
        mstCostumeColorId = 0;
        amount = 0;
        price = 0;
        purchased = false;
        friendOnly = false;
        purchasedUserName = null; // [メモ] ローカルキャッシュ
        npcPurchasedAt = null; // [メモ] ローカルキャッシュ
    }

    /// <summary>
    /// 商品を削除
    /// </summary>
    public Promise<UniRx.Unit> Delete()
    {
        return Api.KioskApi.Delete(this);
    }

    /// <summary>
    /// 販売タイプ切り替え
    /// </summary>
    public Promise<KioskProductModel> SwithchSellType()
    {
        return Api.KioskApi.SwitchSellType(this);
    }

    /// <summary>
    /// DisposeResult
    /// </summary>
    public struct DisposeResult
    {
        public int money;
    }

	/// <summary>
	/// マルコの投げ売り
	/// </summary>
	/// <returns>The product.</returns>
	/// <param name="product">Product.</param>
	/// <param name="mstCostumeColor">Mst costume color.</param>
	/// <param name="amount">Amount.</param>
	public static Promise<DisposeResult> DisposeProduct(MstProduct product, MstCostumeColor mstCostumeColor, int amount)
	{
		return Api.KioskApi.DisposeProduct(product, mstCostumeColor, amount);
	}
}
