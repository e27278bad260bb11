/*
 * Derives progress through the trade-start tutorial from the ship's voyage count, its cities'
 * arrival counts and its voyage events. The done flag lives in the status model. Done writes that
 * flag into the status record, which lifts both restrictions.
 */
using UnityEngine;

/// <summary>
/// 交易開始チュートリアルの状態集約クラス
/// </summary>
public class TradeShipTutorialStatus
{
    private TradeShipModel tradeShip;
    private TradeShipStatusModel status;

    public TradeShipTutorialStatus( TradeShipModel tradeShip, TradeShipStatusModel status )
    {
        this.tradeShip = tradeShip;
        this.status = status;
    }

    /// <summary>
    /// 1度でも航海を開始したか
    /// </summary>
    public bool HasEverVoyaged
    {
        get
        {
            return this.status.VoyageCount > 0;
        }
    }

    /// <summary>
    /// 1度でもヒルミナーに到着したか
    /// </summary>
    public bool HasEverArrivedHilminer
    {
        get
        {
            // Expects a Hilminer city in the ship's city list, because the result of Find is
            // dereferenced directly. HasEverReturnedMyCity relies on a home city in the same way.
            var hilminer = this.tradeShip.Cities.Find(c => c.MstCity.IsHilminer);
            return hilminer.ArrivalCount > 0;
        }
    }

    public bool HasEverStartedReturnVoyage
    {
        get
        {
            // True from the second voyage on, or when one voyage is counted and the current voyage
            // already has a retire event.
            return this.status.VoyageCount >= 2 ||
            this.status.VoyageCount == 1 && tradeShip.Voyage.VoyageEvents.Exists( ve => ve.IsRetire );
        }
    }

    /// <summary>
    /// 1度でも現地に帰還したことがあるか
    /// </summary>
    public bool HasEverReturnedMyCity
    {
        get
        {
            var myCity = this.tradeShip.Cities.Find( c => c.MstCity.IsHome );
            return myCity.ArrivalCount > 0;
        }
    }

    /// <summary>
    /// チュートリアル完了検知
    /// </summary>
    public bool IsDone
    {
        get
        {
            return status.IsTutorialDone;
        }
    }

    public const int RestrictAvatarContainers = 3;

    public bool RestrictOceanRouteToHilminer { get { return !IsDone; } }

    public bool RestrictAvatarContainer { get { return !IsDone; } }

    public void Done()
    {
        this.status.TutorialDone();
    }
}
