/*
 * Turns the ship's current voyage event into a cutscene sequence. ShowVoyageEvent picks a sequence
 * type from the event category and generates it. It initializes the sequence with the event, plus
 * the retire presenter or navigation controller where that type needs them, then starts
 * SequenceManager once. Ended events, and None events without an unread auto-retire, return before
 * anything is queued or started.
 */
using Model;


/// <summary>
/// 交易中に表示するイベント（火山噴火・暗礁など）を表示する演出
/// </summary>
public class TradeShipVoyageEventPresenter
{
    private TradeShipModel tradeShip;
    private NavigationController navigation;
    private TradeShipRetirePresenter retirePreseter;

    public TradeShipVoyageEventPresenter(TradeShipModel tradeShip,
        NavigationController navigation,TradeShipRetirePresenter retirePreseter)
    {
        this.tradeShip = tradeShip;
        this.navigation = navigation; 
        this.retirePreseter = retirePreseter;
    }

    public void ShowVoyageEvent(TradeShipVoyageEventModel currentEvent)
    {
        switch (currentEvent.category)
        {
            // A return, not a break, so StartSequence is not called either.
            case VoyageEventCategory.Ended:
                // 帰還時は、イベント表示なし
                return;
            case VoyageEventCategory.None:                         
                // None shows the auto-retire sequence only when the voyage was auto-retired and
                // that has not been read yet.
                if (tradeShip.Voyage.IsAutoRetired && !tradeShip.Voyage.IsReadAutoRetire)
                {
                    SingletonBehaviour<SequenceManager>.Instance
                        .Generate<SequenceTradeAutoRetire>(false, false);            
                }
                else
                {
                    return;
                }               
                break;
            case VoyageEventCategory.BrokenShip:
                var brokenShipSequence = SingletonBehaviour<SequenceManager>.Instance
                    .Generate<SequenceTradeBrokenShip>(false, false);
                brokenShipSequence.Initialize(currentEvent, retirePreseter);
                break;
            case VoyageEventCategory.OutOfFuel:
                var outOfFuelSequence = SingletonBehaviour<SequenceManager>.Instance
                    .Generate<SequenceTradeOutOfFuel>(false, false);
                outOfFuelSequence.Initialize(currentEvent, retirePreseter,navigation);
                break;
            case VoyageEventCategory.InvoluntaryChargeFuel:
                var autoFuelChargeSequence = SingletonBehaviour<SequenceManager>.Instance
                    .Generate<SequenceTradeAutoFuelCharge>(false, false);
                autoFuelChargeSequence.Initialize(currentEvent, navigation);
                break;
            case VoyageEventCategory.FairWind:
                var fairWindSequence = SingletonBehaviour<SequenceManager>.Instance
                                           .Generate<SequenceTradeVoyageFairWind>(false, false);
                fairWindSequence.Initialize(currentEvent);
                break;
            // Every category not listed above, such as ordinary hazards, uses the generic
            // happening sequence.
            default:
                var happeningSequence = SingletonBehaviour<SequenceManager>.Instance
                    .Generate<SequenceTradeVoyageHappening>(false, false);
                happeningSequence.Initialize(currentEvent);
                break;
        }
        // Reached only by cases that break, so exactly one generated sequence is pending when this
        // starts.
        SingletonBehaviour<SequenceManager>.Instance.StartSequence();  
    }
}
