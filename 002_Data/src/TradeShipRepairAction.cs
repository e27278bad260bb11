/*
 * Sends trade ship repair requests for the given avatar ids. On success it writes the returned
 * repair data into the user's TradeShipModel. Callers see completion only, as a Unit promise.
 */
using UniRx;
using System.Collections.Generic;
using Data;
using Api;
using UniPromise;

public class TradeShipRepairAction
{
	private TradeShipModel tradeShip;

	public TradeShipRepairAction (UserModel user)
	{
		tradeShip = user.TradeShip;
	}

	public Promise<Unit> CreateRepair (List<int> addAvatarIds)
	{
		return TradeShipRepairApi.Create (addAvatarIds).Done (d => {
			tradeShip.UpdateRepair (d);
		}).AsUnit ();
	}
    public Promise<Unit> RepairAddAvatar (List<int> addAvatarIds)
    {
        return TradeShipRepairApi.AddAvatar(addAvatarIds).Done(d => {
            tradeShip.UpdateRepair(d);
        }).AsUnit();
    }
}
