/*
 * Forwards trade ship container operations to the user's container action. These cover product and
 * avatar staging, removal, exchange, lock, discard, and selling or buying products and fuel with
 * money or crystal. Each call is wrapped in WithLock and bound to TradeManager.Instance, and the
 * promise is returned so callers can chain on the result. Only the avatar edit does extra work:
 * after it succeeds, it removes NPC spouse schedules for the added avatars that are voyaging.
 * Initialize must set the user before any operation is called, because each operation reads its
 * action from that user.
 */
using System.Collections.Generic;
using Model;
using UniRx;

public class TradeShipContainerController
{
    /// <summary>
    /// Set only by Initialize, and read by every operation to reach the container action.
    /// </summary>
    private UserModel _user;

    public void Initialize(UserModel user)
    {
        _user = user;
    }

    /// <summary>
    /// コンテナ編成
    /// </summary>
    /// <param name="addContainers"></param>
    /// <param name="removeContainers"></param>
    /// <returns></returns>
    public UniPromise.Promise<Unit> EditProductContainers(List<TradeShipStagingProductContainerModel> addContainers,
                                                             List<TradeShipStagingProductContainerModel> removeContainers)
    {
        // The add and remove lists go to the action together in one call.
        return _user.TradeShipContainerAction
            .EditProductContainers(addContainers, removeContainers)
            .WithLock()
            .AddTo(TradeManager.Instance);
    }

    /// <summary>
    /// まとめてコンテナの船員を領域に配置する
    /// </summary>
    /// <param name="addContainers"></param>
    /// <param name="removeContainers"></param>
    /// <returns></returns>
    public UniPromise.Promise<Unit> EditAvatarContainers(List<TradeShipAvatarContainerModel> addContainers,
                                                             List<TradeShipAvatarContainerModel> removeContainers)
    {
        return _user.TradeShipContainerAction
            .EditAvatarContainers(addContainers, removeContainers)
            .WithLock()
            .Done(_ =>
            {
                // Runs only after the edit succeeds, and only for the added containers. Schedules
                // for the removed containers are not touched.
                this.RemoveNpcSpouseSchedules(addContainers);
            })
            .AddTo(TradeManager.Instance);
    }

    void RemoveNpcSpouseSchedules(List<TradeShipAvatarContainerModel> containers)
    {
        // The schedules are read from IngameController's user, not from the user passed to
        // Initialize.
        var schedules = IngameController.Instance.User.NpcSpouseSchedules;

        foreach(var container in containers)
        {
            // IsVoyaging is tested inside the predicate, so a container whose avatar is not
            // voyaging matches no schedule. Any match also needs the schedule's AvatarId to equal
            // the container's AvatarId.
            NpcSpouseScheduleModel schedule = schedules.Find(
                s => 
                    container.Avatar.IsVoyaging &&
                    s.AvatarId == container.AvatarId);

            // One Remove call is made for each added container, with whatever Find returned for
            // it.
            NpcSpouseScheduler.Remove(schedule);
        }
    }

    /// <summary>
    /// コンテナの中身を消す
    /// </summary>
    /// <param name="removeProducts"></param>
    /// <param name="removeAvatars"></param>
    /// <returns></returns>
    public UniPromise.Promise<Unit> RemoveContainers(
        List<TradeShipProductContainerModel> removeProducts, List<TradeShipAvatarContainerModel> removeAvatars)
    {
        // Product and avatar containers are removed through a single action call.
        return _user.TradeShipContainerAction
            .RemoveContainers(removeProducts, removeAvatars)
            .WithLock()
            .AddTo(TradeManager.Instance);
    }

    /// <summary>
    /// 商品交換
    /// </summary>
    /// <returns></returns>
    public UniPromise.Promise<Unit> Exchange(MstCityProduct cityProduct, int amount,
                                     List<TradeShipProductContainerModel> exchangeContainers,
                                     int money, int crystal,
                                     int? costumeColorId = null)
    {
        // Money and crystal amounts both come from the caller. The colour id is null unless given,
        // and is forwarded as is.
        return _user.TradeShipContainerAction
            .Exchange(cityProduct, amount, exchangeContainers, money, crystal, costumeColorId)
            .WithLock()
            .AddTo(TradeManager.Instance);
    }

    /// <summary>
    /// ロックビュー
    /// </summary>
    /// <param name="lockContainers"></param>
    /// <returns></returns>
    public UniPromise.Promise<Unit> Lock(List<TradeShipProductContainerModel> lockContainers)
    {
        // The chosen containers are forwarded unchanged to the action's Lock.
        return _user.TradeShipContainerAction
            .Lock(lockContainers)
            .WithLock()
            .AddTo(TradeManager.Instance);
    }

    /// <summary>
    /// 廃棄
    /// </summary>
    /// <param name="discardContainers"></param>
    /// <returns></returns>
    public UniPromise.Promise<Unit> Discard(List<TradeShipProductContainerModel> discardContainers)
    {
        // Forwards to the action's DiscardContainers.
        return _user.TradeShipContainerAction
            .DiscardContainers(discardContainers)
            .WithLock()
            .AddTo(TradeManager.Instance);
    }

    /// <summary>
    /// 商品コンテナ売却
    /// </summary>
    /// <returns></returns>
    public UniPromise.Promise<Unit> Sell(List<TradeShipProductContainerModel> sellContainers, int money)
    {
        // The sale amount comes from the caller and is not computed here.
        return _user.TradeShipContainerAction
            .Sell(sellContainers, money)
            .WithLock()
            .AddTo(TradeManager.Instance);
    }

    /// <summary>
    /// 商品コンテナを購入
    /// </summary>
    /// <param name="mstCityProductId"></param>
    /// <param name="amount"></param>
    /// <param name="price"></param>
    /// <returns></returns>
    public UniPromise.Promise<Unit> Buy(int mstCityProductId, int amount, int price, int? mstCostumeColorId = null)
    {
        // The price comes from the caller. The costume colour id defaults to null.
        return _user.TradeShipContainerAction
            .Buy(mstCityProductId, amount, price, mstCostumeColorId)
            .WithLock()
            .AddTo(TradeManager.Instance);
    }

    /// <summary>
    /// 商品コンテナを水晶で購入
    /// </summary>
    /// <param name="mstCityProductId"></param>
    /// <param name="amount"></param>
    /// <returns></returns>
    public UniPromise.Promise<Unit> BuyWithCrystal(int mstCityProductId, int amount, int? mstCostumeColorId = null)
    {
        // Unlike Buy, no price is passed, because the crystal cost is left to the action.
        return _user.TradeShipContainerAction
            .BuyWithCrystal(mstCityProductId, amount, mstCostumeColorId)
            .WithLock()
            .AddTo(TradeManager.Instance);
    }

    /// <summary>
    /// 交易船燃料コンテナを購入
    /// </summary>
    /// <param name="mstCityProductId"></param>
    /// <param name="amount"></param>
    /// <param name="price"></param>
    /// <returns></returns>
    public UniPromise.Promise<Unit> FuelBuy(int mstCityProductId, int amount, int price, int? mstCostumeColorId = null)
    {
        // Same parameters as Buy, but it goes through the fuel purchase action.
        return _user.TradeShipContainerAction
            .FuelBuy(mstCityProductId, amount, price, mstCostumeColorId)
            .WithLock()
            .AddTo(TradeManager.Instance);
    }

    /// <summary>
    /// 交易船燃料コンテナを水晶で購入
    /// </summary>
    /// <returns></returns>
    public UniPromise.Promise<Unit> FuelBuyWithCrystal(int mstCityProductId, int amount, int? mstCostumeColorId = null)
    {
        // Same parameters as BuyWithCrystal, but it goes through the fuel crystal purchase action.
        return _user.TradeShipContainerAction
            .FuelBuyWithCrystal(mstCityProductId, amount, mstCostumeColorId)
            .WithLock()
            .AddTo(TradeManager.Instance);
    }

}
