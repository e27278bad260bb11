/*
 * Wraps the trade ship's status record and resolves the master data it refers to: the current and
 * destination cities and the upgrade entries for the fuel, durability, velocity and capacity
 * levels. Update replaces the record and redoes every lookup, so the Max values and the cities
 * follow the new levels and ids; the constructor also calls it. SpendMoney and TutorialDone change
 * the held record in place, and a later Update call replaces those changes.
 */
using UniLinq;
using Model;

/// <summary>
/// 交易船の状態についてのモデル
/// </summary>
public class TradeShipStatusModel
{
    private Data.TradeShipStatus data;
    private MstCity currentMstCity;
    private MstCity destinationCity;

    private MstTradeShipUpgrade fuelUpgrade;
    private MstTradeShipUpgrade durabilityUpgrade;
    private MstTradeShipUpgrade velocityUpgrade;
    private MstTradeShipUpgrade capacityUpgrade;

    public TradeShipStatusModel( Data.TradeShipStatus data ) { Update(data); }

    public int Fuel { get { return data.fuel; } }
    public int Durability { get { return data.durability; } }
    public int Money { get { return data.money; } }
    public string Name { get { return data.name; } }
    public int VoyageCount { get { return data.voyageCount; } }
    public int Grade { get { return data.grade; } }
    public int CapacityLevel { get { return data.capacityLevel; } }
    public int FuelLevel { get { return data.fuelLevel; } }
    public int VelocityLevel { get { return data.velocityLevel; } }
    public int DurabilityLevel { get { return data.durabilityLevel; } }

    /// <summary>
    /// These caps come from the upgrade entries for the current levels. Fuel, durability and
    /// capacity amounts are truncated to int, while speed keeps its fractional value.
    /// </summary>
    public int MaxFuel { get { return (int)this.fuelUpgrade.Amount; } }
    public int MaxDurability { get { return (int)this.durabilityUpgrade.Amount; } }
    public double SpeedPerMinute { get { return this.velocityUpgrade.Amount; } }
    public int ContainerCapacity { get { return (int)this.capacityUpgrade.Amount; } }

    public MstCity CurrentMstCity { get { return currentMstCity; } }
    public MstCity DestinationCity { get { return destinationCity; } }
    public TradeShipModel.Location Location { get { return data.location; } }
    public bool IsTutorialDone { get { return data.tutorialState; } }
    public int EncountHappeningCrystal { get { return data.encountHappeningCrystal; } }
    public int ReduceWaitingTimeCrystal { get { return data.reduceWaitingTimeCrystal; } }
    public void Update( Data.TradeShipStatus data )
    {
        this.data = data;

        this.currentMstCity = Game.Mst.Cities.FetchById( data.currentMstCityId );
        // Destination stays null while the record has no destination id.
        this.destinationCity = data.destinationMstCityId.HasValue
            ? Game.Mst.Cities.FetchById( data.destinationMstCityId.Value )
            : null;

        this.fuelUpgrade = MstTradeShipUpgrade.FindFuelUpgradeByLevel( data.fuelLevel );
        this.durabilityUpgrade = MstTradeShipUpgrade.FindDurabilityUpgradeByLevel( data.durabilityLevel );
        this.velocityUpgrade = MstTradeShipUpgrade.FindVelocityUpgradeByLevel( data.velocityLevel );
        this.capacityUpgrade = MstTradeShipUpgrade.FindCapacityUpgradeByLevel( data.capacityLevel );
    }

    /// <summary>
    /// No lower bound is applied, so spending more than Money leaves it negative.
    /// </summary>
    public void SpendMoney( int money )
    {
        data.money -= money;
    }

    public bool IsVoyaging
    {
        get { return Location == TradeShipModel.Location.InOcean; }
    }

    /// <summary>
    /// IsHome and IsCity split the in-harbor state by the current city's home flag. While in the
    /// ocean, both are false.
    /// </summary>
    public bool IsHome
    {
        get { return Location == TradeShipModel.Location.InHarbor && this.CurrentMstCity.IsHome == true; }
    }

    public bool IsCity
    {
        get { return Location == TradeShipModel.Location.InHarbor && this.CurrentMstCity.IsHome == false; }
    }

    public void TutorialDone()
    {
        data.tutorialState = true;
    }
}
