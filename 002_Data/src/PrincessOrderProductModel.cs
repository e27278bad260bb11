/*
 * Resolves one princess order line into its costume and color master records and its required
 * amount.
 */
using Object = System.Object;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

/// <summary>
/// 姫の注文書に入っている商品のモデル
/// </summary>
public class PrincessOrderProductModel
{
    private Data.PrincessOrderProduct data;
    public Model.MstCostume MstCostume { get; private set; }
    public Model.MstCostumeColor MstCostumeColor { get; private set; }
    public int Amount { get; private set; }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public PrincessOrderProductModel(Data.PrincessOrderProduct data)
    {
        // The costume is reached through the product master record, not read from an id in the
        // data.
        MstCostume = Game.Mst.Products.FetchById(data.mstProductId).MstCostume;
        MstCostumeColor = Game.Mst.CostumeColors.FetchById(data.mstCostumeColorId);
        Amount = data.amount;
    }
}
