/*
 * A facility list with a side index that maps each mstFacilityId to its models. Add and Remove
 * keep the list and the index in step. They hide the List methods, so changes made through a plain
 * List<FacilityModel> reference skip the index. Adding first removes any match, so one model or id
 * appears only once. The category properties search the list in order and return the first match
 * or null.
 */
using Model;
using UnityEngine;
using System.Collections.Generic;

public class FacilityCollection : List<FacilityModel>
{
    /// <summary>
    /// Buckets keyed by mstFacilityId, used for quick counts per facility type.
    /// </summary>
    Dictionary<int, List<FacilityModel>> dictionary = new Dictionary<int, List<FacilityModel>>();

    public FacilityCollection()
    {
    }

    /// <summary>
    /// The base constructor copies the models into the list, and the index is then built from the
    /// same sequence.
    /// </summary>
    public FacilityCollection(IEnumerable<FacilityModel> models) : base(models)
    {
        CreateDictionary(models);
    }

    void CreateDictionary(IEnumerable<FacilityModel> models)
    {
        dictionary.Clear();
        foreach (var model in models)
        {
            GetOrCreateFacilities(model.mstFacilityId).Add(model);
        }
    }

    List<FacilityModel> GetOrCreateFacilities(int mstFacilityId)
    {
        if (!dictionary.ContainsKey(mstFacilityId))
        {
            dictionary.Add(mstFacilityId, new List<FacilityModel>());
        }
        return dictionary[mstFacilityId];
    }

    /// <summary>
    /// Null is ignored. The earlier Remove turns a re-add of the same model or id into a
    /// replacement, which moves the model to the end of the list.
    /// </summary>
    public new void Add(FacilityModel model)
    {
        if (model == null)
        {
            return;
        }
        Remove(model);
        var models = GetOrCreateFacilities(model.mstFacilityId);
        models.Add(model);
        base.Add(model);
    }

    /// <summary>
    /// Each model goes through Add, so duplicates within the input replace each other too.
    /// </summary>
    public void AddRange(IEnumerable<FacilityModel> models)
    {
        foreach (var model in models)
        {
            Add(model);
        }
    }

    public new void Remove(FacilityModel model)
    {
        if (model == null)
        {
            return;
        }
        // Models with an id are matched by id, so a different instance with the same id is dropped
        // from the list and from every bucket of the index.
        if (model.id != null)
        {
            foreach (var models in dictionary.Values)
            {
                models.RemoveAll(m => m.id == model.id);
            }
            RemoveAll(m => m.id == model.id);
        }
        else
        {
            // Models without an id are removed by List.Remove's equality match, in every bucket
            // and in the list.
            foreach (var models in dictionary.Values)
            {
                models.Remove(model);
            }
            base.Remove(model);
        }
    }

    /// <summary>
    /// Clears the index as well, so counts drop to 0.
    /// </summary>
    public new void Clear()
    {
        base.Clear();
        dictionary.Clear();
    }

    /// <summary>
    /// Returns 0 for an unseen id, leaving an empty bucket in the index.
    /// </summary>
    public int AmountOfFacility(int mstFacilityID)
    {
        return GetOrCreateFacilities(mstFacilityID).Count;
    }

    /// <summary>
    /// Returns the first silo in list order, or null if there is none.
    /// </summary>
    public FacilityModel Silo
    {
        get
        {
            return this.Find(m => m.MstFacility.Category == Model.FacilityCategory.Silo);
        }
    }

    public FacilityModel Barn
    {
        get
        {
            return this.Find(m => m.MstFacility.Category == Model.FacilityCategory.Barn);
        }
    }

    public FacilityModel Church
    {
        get
        {
            return this.Find(m => m.MstFacility.Category == Model.FacilityCategory.Church);
        }
    }

    public FacilityModel CostumeCabin
    {
        get
        {
            return this.Find(m => m.MstFacility.Category == Model.FacilityCategory.CostumeCabin);
        }
    }

    public FacilityModel Kiosk
    {
        get
        {
            return this.Find(m => m.MstFacility.Category == Model.FacilityCategory.Kiosk);
        }
    }

    public FacilityModel OrderBoard
    {
        get
        {
            return this.Find(m => m.MstFacility.Category == Model.FacilityCategory.Board);
        }
    }

    public FacilityModel Workshop
    {
        get
        {
            return this.Find(m => m.MstFacility.Category == Model.FacilityCategory.Workshop);
        }
    }

    public FacilityModel MyHouse
    {
        get
        {
            return this.Find(m => m.MstFacility.Category == Model.FacilityCategory.House);
        }
    }

    public FacilityModel University
    {
        get
        {
            return this.Find(m => m.MstFacility.Category == Model.FacilityCategory.University);
        }
    }

    /// <summary>
    /// Returns the first model of that type with IsUnseted true, or null.
    /// </summary>
    public FacilityModel FindUnset(int mstFacilityId)
    {
        return Find(f => f.mstFacilityId == mstFacilityId && f.IsUnseted);
    }
}
