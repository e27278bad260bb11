/*
 * Wraps one voyage diary entry. The reward and lost-container models are built on first access and
 * then cached, so later reads return the same instances. VoyageEvent looks the event up in the
 * user's current voyage on every read.
 */
using System.Collections.Generic;
using System.Linq;
using Model;

/// <summary>
/// 交易船航海の日誌モデル
/// </summary>
public class TradeShipVoyageDiaryModel : IIdentifiedModel
{
    private Data.TradeShipVoyageDiary data;

    private TradeShipVoyageRewardModel cachedReward = null;
    private List<TradeShipProductContainerDiffModel> cachedLostContainers = null;
    
    public TradeShipVoyageDiaryModel( Data.TradeShipVoyageDiary data )
    {
        this.data = data;
    }

    public int Id { get { return data.id; } }
    public VoyageDiaryCategory Category { get { return data.category; } }
    public int? EventId { get { return data.tradeShipVoyageEventId; } }

    public TradeShipVoyageRewardModel Reward
    {
        get
        {
            if ( this.cachedReward == null )
            {
                this.cachedReward = new TradeShipVoyageRewardModel( data.reward );
            }

            return this.cachedReward;
        }
    }

    public List<TradeShipProductContainerDiffModel> LostContainers
    {
        get
        {
            if ( this.cachedLostContainers == null )
            {
                // lostContainers must be non-null on first access, because Select throws on a null
                // source.
                this.cachedLostContainers = data.lostContainers
                    .Select( l => new TradeShipProductContainerDiffModel( l ) )
                    .ToList();
            }

            return this.cachedLostContainers;
        }
    }

    public TradeShipVoyageEventModel VoyageEvent
    {
        get
        {
            // EventId must be set; reading this on an entry without an event throws.
            return Game.User.TradeShip.Voyage.SearchEvent(this.EventId.Value);
        }
    }
}
