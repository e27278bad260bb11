/// <summary>
/// Counts how many of one master facility are stored, with creation and update times. MstFacility
/// looks up the master record lazily and caches it, and setting it also sets mstFacilityId.
/// Overwrite copies every field and clears the cache, while Clone copies only the facility id and
/// amount.
/// </summary>
public class StoredFacilityModel : BaseModel
{
    public int mstFacilityId;
    public int amount;
    public GameTime createdAt;
    public GameTime updatedAt;

    public Model.MstFacility MstFacility { get { if(cachedMstFacility == null) { cachedMstFacility = Model.MstFacility.FindByID(this.mstFacilityId); } return cachedMstFacility; } set { cachedMstFacility = value; mstFacilityId = cachedMstFacility.Id; } }

    public StoredFacilityModel Clone()
    {
        var cloned = new StoredFacilityModel();
        cloned.mstFacilityId = mstFacilityId;
        cloned.amount = amount;
        return cloned;
    }

    public void Overwrite(StoredFacilityModel other)
    {
        id = other.id;
        mstFacilityId = other.mstFacilityId;
        amount = other.amount;
        createdAt = other.createdAt;
        updatedAt = other.updatedAt;

        cachedMstFacility = null;
    }

    private Model.MstFacility cachedMstFacility;
}
