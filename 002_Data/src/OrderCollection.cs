/*
 * Keeps the order sheets as a list and maps display slots to stored orders. Slot kingOrderNumber
 * (0) holds the open king order and slot PrincessOrderModel.orderNumber (1) holds the open
 * princess order. Other slots below lockOrderNumberMin map to the stored number minus one, while
 * slots from lockOrderNumberMin upward map directly. AddEmptyOrders walks all twelve slots and
 * appends a new placeholder for each slot with no open order.
 */
using System.Collections.Generic;
using Data;

/// <summary>
/// 注文リストのモデル
/// </summary>
public class OrderCollection : List<OrderModel>
{
    private readonly int orderCountMax = 12;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public OrderCollection() {}

    /// <summary>
    /// リストに入れ替え
    /// </summary>
    /// <param name="models">OrderModel.</param>
    public OrderCollection(IEnumerable<OrderModel> models) : base(models) {}

    /// <summary>
    /// 王様から注文を取得
    /// </summary>
    /// <returns></returns>
    public OrderModel GetKingOrder()
    {
        return Find(m => m.IsKingOrder && ! m.IsComplete);
    }

    /// <summary>
    /// 姫からの依頼を取得
    /// </summary>
    /// <returns></returns>
    public PrincessOrderModel GetPrincessOrder()
    {
        var order = Find(m => m.IsPrincessOrder && ! m.IsComplete);
        if(order == null)
            return null;
        // IsPrincessOrder is true only for PrincessOrderModel instances, so any order found here
        // casts successfully.
        return order as PrincessOrderModel;
    }

    /// <summary>
    /// 使い終わった注文オーダーを取得
    /// </summary>
    /// <returns>The complete order.</returns>
    public OrderModel GetCompleteOrder()
    {
        return Find(m => m.IsComplete);
    }

    public void AddEmptyOrders()
    {
        // 12未満なら空の注文で埋める
        for (int i = 0; i < orderCountMax; i++) {
            // Placeholders have id 0, so IsNew is true only for slots that had no open order.
            // Existing orders are therefore never added a second time.
            var order = FindOrInitializeByIndex(i);
            if(order.IsNew)
                Add(order);
        }
    }

    /// <summary>
    /// 指定の番号の注文書モデルを取得
    /// </summary>
    /// <returns>OrderModel</returns>
    public OrderModel FindOrInitializeByIndex(int index)
    {
        int storedNumber = index;
        OrderModel order;

        if(index == OrderModel.kingOrderNumber) {
            order = GetKingOrder();
        }
        else if(index == PrincessOrderModel.orderNumber) {
            order = GetPrincessOrder();
        }
        else {
            if(index < OrderModel.lockOrderNumberMin) {
                // Example: slot 2 looks up stored number 1, because slot 1 is taken by the
                // princess order.
                storedNumber--;
                order = Find(m => m.Number == storedNumber && ! m.IsComplete);
            }
            else {
                order = Find(m => m.Number == storedNumber && ! m.IsComplete);
            }
        }

        if(order == null) {
            if(index == PrincessOrderModel.orderNumber) {
                order = new PrincessOrderModel(new PrincessOrder());
            }
            else {
                // The placeholder keeps the stored number rather than the slot index, so its
                // ReNumber maps back to the same slot. For example, slot 3 stores 2, and ReNumber
                // gives 3.
                var originalOrder = new Order();
                originalOrder.number = storedNumber;
                order = new OrderModel(originalOrder);
            }
        }

        return order;
    }

    /// <summary>
    /// Remove the specified model.
    /// </summary>
    /// <param name="model">Model.</param>
    public void Remove(OrderModel model)
    {
        if(model == null)
            return;

        // Ids are matched only within the same kind, so a princess order and a normal order that
        // share an id never remove each other.
        RemoveAll(m =>
        {
            if(model.IsPrincessOrder) {
                return m.IsPrincessOrder && m.Id == model.Id;
            }
            else {
                return !m.IsPrincessOrder && m.Id == model.Id;
            }
        });
    }
}
