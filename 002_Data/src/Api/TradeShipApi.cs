/*
 * Client calls for the trade ship covering fuel, destination, money, containers, name, upgrades,
 * repair, retirement and the tutorial flag. Each method is stateless, builds an optional WWWForm
 * and returns the ServerApi promise, most of them typed to the updated Data.TradeShip.
 * TutorialDone and UpgradeItemVend drop the reply to Unit, and CityRepair returns a
 * TradeShipStatus. Crystal variants use a separate path or a with_crystal field rather than a
 * different payload.
 */
using System.Collections.Generic;
using Data;
using Model;
using UnityEngine;
using UniRx;
using UniRx.Async.Triggers;
using UniPromise;

namespace Api
{
  public class TradeShipApi : ServerApi
  {
    static readonly string basePath = "/api/trade_ship";

    public static UniPromise.Promise<Data.TradeShip> ChargeFuel(
      int coalAmount,
      int refinedCoalAmount,
      int crystalAmount,
      bool useContainer)
    {
      var param = new WWWForm();
      // All three amounts are always sent, zeros included.
      param.AddField("coal_amount", coalAmount);
      param.AddField("refined_coal_amount", refinedCoalAmount);
      param.AddField("crystal_amount", crystalAmount);

      // use_container is sent only when true; false leaves it out rather than sending "false".
      if (useContainer) param.AddField("use_container", "true");

      return ServerApi.Patch<Data.TradeShip>(basePath + "/charge_fuel", param);
    }

    public static UniPromise.Promise<Data.TradeShip> VoyageComplete()
    {
      // No form is sent; only the path carries meaning.
      return ServerApi.Patch<Data.TradeShip>(basePath + "/voyage_complete");
    }

    public static UniPromise.Promise<Data.TradeShip> SelectDestination(Model.MstCity mstCity)
    {
      var param = new WWWForm();
      // Only the city's Id is sent.
      param.AddField("mst_city_id", mstCity.Id);

      return ServerApi.Patch<Data.TradeShip>(basePath + "/select_destination", param);
    }

    public static UniPromise.Promise<Data.TradeShip> EditMoney(int money)
    {
      var param = new WWWForm();
      // The money value is sent as given, with no range check here.
      param.AddField("money", money);

      return ServerApi.Patch<Data.TradeShip>(basePath + "/edit_money", param);
    }

    public static UniPromise.Promise<Data.TradeShip> RemoveContainers(
      List<int> removeProductContainerIds,
      List<int> removeAvatarContainerIds)
    {
      var param = new WWWForm();
      // Each id becomes one repeated array field. For example, ids 3 and 5 give two
      // remove_product_container_ids[] entries, and an empty list adds no field of that name.
      removeProductContainerIds.ForEach(id => param.AddField("remove_product_container_ids[]", id));
      removeAvatarContainerIds.ForEach(id => param.AddField("remove_avatar_container_ids[]", id));

      return ServerApi.Patch<Data.TradeShip>(basePath + "/remove_containers", param);
    }

    public static UniPromise.Promise<Data.TradeShip> ChangeName(string name)
    {
      var param = new WWWForm();
      // The name is sent unchanged; no trimming or length check happens here.
      param.AddField("name", name);

      return ServerApi.Patch<Data.TradeShip>(basePath + "/change_name", param);
    }

    public static UniPromise.Promise<UniRx.Unit> TutorialDone()
    {
      return ServerApi.Patch(basePath + "/tutorial_done").AsUnit();
    }

    public static UniPromise.Promise<Data.TradeShip> Upgrade(UpgradeCategory category)
    {
      var param = new WWWForm();
      // The enum is sent as its underlying int, so reordering UpgradeCategory values changes what
      // the server receives.
      param.AddField("category", (int)category);

      return ServerApi.Patch<Data.TradeShip>(basePath + "/upgrade", param);
    }

    public static UniPromise.Promise<Data.TradeShip> UpgradeWithCrystal(UpgradeCategory category)
    {
      var param = new WWWForm();
      // Sends the same form as Upgrade, to upgrade_with_crystal.
      param.AddField("category", (int)category);

      return ServerApi.Patch<Data.TradeShip>(basePath + "/upgrade_with_crystal", param);
    }

    public static UniPromise.Promise<UniRx.Unit> UpgradeItemVend(int mstItemId, int requireAmount)
    {
      var param = new WWWForm();
      param.AddField("mst_item_id", mstItemId);
      // requireAmount is sent under the amount key.
      param.AddField("amount", requireAmount);

      return ServerApi.Post(basePath + "/upgrade_item_vend", param).AsUnit();
    }

    public static UniPromise.Promise<Data.TradeShip> RepairComplete()
    {
      // No form is sent; the crystal variant below differs only by path.
      return ServerApi.Patch<Data.TradeShip>(basePath + "/repair_complete");
    }

    public static UniPromise.Promise<Data.TradeShip> RepairCompleteWithCrystal()
    {
      return ServerApi.Patch<Data.TradeShip>(basePath + "/repair_complete_with_crystal");
    }

    public static UniPromise.Promise<Data.TradeShip> Retire()
    {
      // Retire and RetireCompleteWithCrystal send no form and return the ship.
      return ServerApi.Patch<Data.TradeShip>(basePath + "/retire");
    }

    public static UniPromise.Promise<Data.TradeShip> RetireCompleteWithCrystal()
    {
      return ServerApi.Patch<Data.TradeShip>(basePath + "/retire_complete_with_crystal");
    }

    public static UniPromise.Promise<Data.TradeShipStatus> CityRepair(bool withCrystal)
    {
      var param = new WWWForm();

      // with_crystal is added only when true, so false sends an empty form to the same path.
      if (withCrystal) param.AddField("with_crystal", "true");

      return ServerApi.Patch<Data.TradeShipStatus>(basePath + "/city_repair", param);
    }
  }
}
