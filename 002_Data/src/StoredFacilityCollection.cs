/*
 * A list of stored facility counts keyed by master facility id. Increases find the first entry
 * with that id or create one at zero; decreases remove an entry once its count reaches zero or
 * below. Clone builds a new list with copied entries.
 */
using System.Collections.Generic;

public class StoredFacilityCollection : List<StoredFacilityModel>
{

    public StoredFacilityCollection()
        : base()
    {

    }

    public StoredFacilityCollection(IEnumerable<StoredFacilityModel> models)
        : base(models)
    {
    }

    /// <summary>
    /// Both timestamps are set to now on every call, including for an entry that already existed.
    /// </summary>
    private StoredFacilityModel GetOrCreate(int mstFacilityId)
    {
        StoredFacilityModel facilityModel = this.Find(f => f.mstFacilityId == mstFacilityId);

        if (facilityModel == null) {
            facilityModel = new StoredFacilityModel();
            facilityModel.mstFacilityId = mstFacilityId;
            facilityModel.amount = 0;
            this.Add(facilityModel);
        }

        facilityModel.updatedAt = GameTime.Now;
        facilityModel.createdAt = GameTime.Now;

        return facilityModel;
    }

    /// <summary>
    /// An entry holding 2 becomes 5 after IncreaseAmount(id, 3).
    /// </summary>
    public void IncreaseAmount(int mstFacilityId, int amount = 1)
    {
        StoredFacilityModel facilityModel = GetOrCreate(mstFacilityId);

        facilityModel.amount += amount;
        facilityModel.updatedAt = GameTime.Now;

    }

    /// <summary>
    /// Adds the given model's whole amount to the matching entry; the model itself is never added,
    /// and null is ignored.
    /// </summary>
    public void IncreaseAmount(StoredFacilityModel model)
    {
        if (model == null) {
            return;
        }

        IncreaseAmount(model.mstFacilityId, model.amount);
    }

    /// <summary>
    /// An unknown id is ignored; 2 minus 3 gives -1, so the entry is removed and no count below one
    /// stays in the list.
    /// </summary>
    public void DecreaseAmount(int mstFacilityId, int amount = 1)
    {
        StoredFacilityModel facilityModel = this.Find(f => f.mstFacilityId == mstFacilityId);
        if (facilityModel == null) {
            return;
        }

        facilityModel.amount -= amount;
        if (facilityModel.amount <= 0) {
            this.Remove(facilityModel);
        }
    }

    public void DecreaseAmount(StoredFacilityModel model)
    {
        if (model == null) {
            return;
        }

        DecreaseAmount(model.mstFacilityId, model.amount);
    }

    /// <summary>
    /// Returns 0 for an id with no entry.
    /// </summary>
    public int AmountOfFacility(int mstFacilityId)
    {
        StoredFacilityModel f = this.Find(m => m.mstFacilityId == mstFacilityId);

        if (f == null) {
            return 0;
        }

        return f.amount;
    }

    public int AmountOfAllFacility()
    {
        int amount = 0;

        foreach (var m in this) {
            amount += m.amount;
        }

        return amount;
    }

    /// <summary>
    /// Each read builds a new list and may trigger a master lookup for every entry.
    /// </summary>
    public List<StoredFacilityModel> DecoFacilities { get { return this.FindAll(m => m.MstFacility.IsDecoration); } }
    public List<StoredFacilityModel> TreeFacilities { get { return this.FindAll(m => m.MstFacility.IsTree); } }

    /// <summary>
    /// Entries come from StoredFacilityModel.Clone, which copies only the facility id and amount,
    /// so timestamps are not carried over.
    /// </summary>
    public StoredFacilityCollection Clone()
    {
        var cloned = new StoredFacilityCollection();
        foreach (var f in this) {
            cloned.Add(f.Clone());
        }
        return cloned;
    }
}
