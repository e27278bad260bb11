/*
 * Wraps one order's data record and its optional master definition, and exposes the order API
 * calls. Each call that changes state returns a promise that yields a new OrderModel built from
 * the server's reply; it does not update this instance. Reduce also sets enabledAt locally before
 * sending. Bundle loads normal and princess orders together. If the user's rank has reached the
 * princess threshold and no princess order is open, it creates one before resolving. ReNumber
 * turns a stored number back into a display slot, the inverse of OrderCollection's lookup.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 注文書のモデル
/// </summary>
public class OrderModel : Model.IIdentifiedModel
{
    public enum States
    {
        Incomplete = 0,
        Complete = 1
    }

    public static readonly int kingOrderNumber = 0;
    public static readonly int effectiveTime = 4;
    public static readonly int rankLockOrderNumberMin = 2;
    public static readonly int lockOrderNumberMin = 9;

    public Model.MstOrder Mst { get; private set; }
    protected Data.Order data;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public OrderModel(Data.Order data)
    {
        this.data = data;
        // Mst stays null when the data has no master order. IsDisAppeared reports this case, and
        // IsPossible then returns false.
        if(data.mstOrder != null)
            Mst = new Model.MstOrder(data.mstOrder);
    }

    public int Id { get { return data.id; } }
    public States State { get { return data.state; } set { data.state = value; } }
    public int Number { get { return data.number; } }
    public GameTime CreatedAt { get { return data.createdAt; } }
    public GameTime? EnabledAt { get { return data.enabledAt; } set { data.enabledAt = value; } }
    public int ReNumber {
        get {
            if(IsPrincessOrder)
                return PrincessOrderModel.orderNumber;
            if(IsKingOrder)
                return kingOrderNumber;
            if(Number < lockOrderNumberMin) {
                // Stored numbers below lockOrderNumberMin move up one slot to leave room for the
                // princess order. For example, stored 2 is shown in slot 3.
                return Number + 1;
            }
            return Number;
        }
    }

    // 新規のモデルか
    public bool IsNew { get { return data.id == 0; } }
    
    // 王様からの依頼か
    public bool IsKingOrder { get { return !IsPrincessOrder && Number == kingOrderNumber; } }

    /// <summary>
    /// 姫からの注文か
    /// </summary>
    public bool IsPrincessOrder { get { return this is PrincessOrderModel; } }
    
    /// <summary>
    /// 対応しているMstOrderが削除されているか。
    /// 削除されている場合、納品処理を行うことができない
    /// </summary>
    public bool IsDisAppeared { get { return Mst == null; } }

    /// <summary>
    /// 注文の有効可否判定
    /// </summary>
    public virtual bool IsEnabled { 
        get { 
            // The enable time must be strictly before now. A null EnabledAt is never enabled.
            return EnabledAt != null && EnabledAt < GameTime.Now;
        }
    }

    /// <summary>
    /// 完了しているか
    /// </summary>
    public virtual bool IsComplete { get { return State == States.Complete; } }

    /// <summary>
    /// 注文書にかかれたアイテムをすべて持っているか
    /// </summary>
    public bool IsPossible(ItemCollection items)
    {
        if(IsDisAppeared)
            return false;

        // Every required item must be held in at least its required amount, and the first
        // shortfall ends the check with false.
        for(var i = 0; i < Mst.RequiredItems.Count; ++i) {
            var itemModel = items.FindByMstID(Mst.RequiredItems[i].MstItemId);
            if(itemModel.amount < Mst.RequiredItems[i].Amount) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// 依頼のために不足しているアイテムリストを取得
    /// </summary>
    public Dictionary<ItemModel, int> GetRequiredItemList(ItemCollection items)
    {
        // Unlike IsPossible, this has no Mst null check, so it must not be called for an order
        // whose master has disappeared.
        var requiredItems = Mst.RequiredItems;
        var list = new Dictionary<ItemModel, int>();
        for(var i = 0; i < requiredItems.Count; ++i) {
            var itemModel = items.FindByMstID(requiredItems[i].MstItemId);
            if(itemModel.amount < requiredItems[i].Amount) {
                // The value stored is the full required amount, not the shortfall. For example,
                // needing 5 while holding 3 records 5.
                list.Add(itemModel, requiredItems[i].Amount);
            }
        }

        return list;
    }

    /// <summary>
    /// バンドル処理
    /// </summary>
    public static UniPromise.Promise<List<OrderModel>> Bundle (UserModel user)
    {
        return Api.OrderApi.Bundle().Then(bundle =>
        {
            var orders = bundle.orders.Select(d => new OrderModel(d)).ToList();
            var princessOrders = bundle.princessOrders.Select(d => new PrincessOrderModel(d)).ToList();
            // Princess orders are appended after the normal ones, so the result holds both kinds
            // in one list.
            orders.AddRange(princessOrders.Cast<OrderModel>());

            // 姫による依頼
            if(user.Rank.Level >= PrincessOrderModel.activateRankLevel) {
                // A new princess order is requested only when none of the loaded ones is still
                // open. Otherwise the loaded list resolves unchanged.
                var activatedOrders = princessOrders.FindAll(p => ! p.IsComplete);
                if(activatedOrders.Count == 0) {
                    return Api.PrincessOrderApi.Create().Done(d =>
                    {
                        // The created order is added to the list before Select maps the result to
                        // the whole list.
                        orders.Add(new PrincessOrderModel(d));
                    })
                    .Select(d => orders);
                }
            }

            return new UniPromise.ResolvedPromise<List<OrderModel>>(orders);
        });
    }

    /// <summary>
    /// 受注
    /// </summary>
    public static UniPromise.Promise<UniRx.Unit> Receive()
    {
        return Api.OrderApi.Receive();
    }

    /// <summary>
    /// モデルを完了した状態にしてAPIを叩く。
    /// </summary>
    public virtual UniPromise.Promise<OrderModel> Complete()
    {
        // The model rebuilt from the server's record is what callers should use after completion,
        // not this instance.
        return Api.OrderApi.Complete(this).Select(d => new OrderModel(d));
    }

    /// <summary>
    /// モデルを削除
    /// </summary>
    public UniPromise.Promise<OrderModel> Delete()
    {
        return Api.OrderApi.Delete(this).Select(d => new OrderModel(d));
    }

    /// <summary>
    /// モデルを削減した状態で更新。
    /// </summary>
    public UniPromise.Promise<OrderModel> Reduce()
    {
        // IsEnabled needs EnabledAt strictly before now, so the order counts as enabled as soon as
        // time moves past this moment. The value is set before the model is passed to the API.
        data.enabledAt = GameTime.Now;
        return Api.OrderApi.Reduce(this).Select(d => new OrderModel(d));
    }

    /// <summary>
    /// モデルをスキップした状態で更新。
    /// </summary>
    public virtual UniPromise.Promise<OrderModel> Vend()
    {
        return Api.OrderApi.Vend(this).Select(d => new OrderModel(d));
    }

    /// <summary>
    /// 注文書を解放
    /// </summary>
    public static UniPromise.Promise<OrderModel> Expand(int number)
    {
        return Api.OrderApi.Expand(number).Select(d => new OrderModel(d));
    }
}
