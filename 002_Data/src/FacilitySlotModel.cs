/*
 * Holds one production slot of a facility: which facility and optional avatar, its slot number,
 * recipe, start and end times, a completion flag, and an optional supplement carrying a costume
 * color id. CreateTo builds a slot, derives its id from the facility id and slot number, times it
 * with the recipe's completion seconds and appends it to the facility's slots list. The static
 * Utilize, Complete and Collect and the instance Alchemize and ChopTime forward to
 * FacilitySlotApi; Complete and ChopTime change local state only once the returned promise
 * resolves. The recipe is looked up lazily and cached, and Overwrite clears that cache.
 */
using System;
using System.Collections.Generic;
using UniRx;
using Data;
using Api;

[Serializable]
public class FacilitySlotModel
{
    const int FacilityIdShift = 100;

    public long id;
    public int facilityId;
    /// <summary>
    /// Null when the slot was created without an avatar.
    /// </summary>
    public int? avatarId;
    public int slotNumber;
    public int mstItemRecipeId;
    public GameTime startAt;
    public GameTime endAt;
    public bool completed;

    /// <summary>
    /// Null whenever no costume color is set; the MstCostumeColorId setter drops it entirely when
    /// given null.
    /// </summary>
    public Supplement supplement;

    public void Overwrite(FacilitySlotModel other)
    {
        id = other.id;
        facilityId = other.facilityId;
        avatarId = other.avatarId;
        slotNumber = other.slotNumber;
        mstItemRecipeId = other.mstItemRecipeId;
        startAt = other.startAt;
        endAt = other.endAt;
        completed = other.completed;

        // A fresh model, or one whose source has none, takes the other's supplement object itself;
        // an existing one copies values so outside references to it stay valid.
        if (supplement == null || other.supplement == null) {
            supplement = other.supplement;
        } else {
            supplement.Overwrite(other.supplement);
        }

        // Dropping the cached recipe makes the MstItemRecipe getter look it up again from the
        // mstItemRecipeId copied above.
        mstItemRecipe = null;
    }

    public bool IsCompleted { get { return completed; } }
    /// <summary>
    /// Reading yields null without a supplement; writing null removes the supplement, and writing a
    /// value creates one on demand.
    /// </summary>
    public int? MstCostumeColorId {
        get {
            return supplement == null ? null : supplement.mstCostumeColorId;
        }
        set {
            if (!value.HasValue) {
                supplement = null;
                return;
            }

            if (supplement == null) {
                supplement = new Supplement();
            }

            supplement.mstCostumeColorId = value;
        }
    }

    public class Supplement
    {
        public int? mstCostumeColorId;

        public void Overwrite(Supplement other)
        {
            mstCostumeColorId = other.mstCostumeColorId;
        }
    }

    /// <summary>
    /// The new slot takes the number one past the facility's highest, and the facility's slots list
    /// is changed as a side effect; recipe must be non-null because its setter reads value.Id.
    /// </summary>
    public static FacilitySlotModel CreateTo(FacilityModel facility, AvatarModel avatar, MstItemRecipe recipe)
    {
        var slot = new FacilitySlotModel()
        {
            facilityId = facility.id.Value,
            avatarId = avatar == null ? null : (int?)avatar.id.Value,
            slotNumber = facility.MaxSlotNumber() + 1,
        };
        // Widening to long before multiplying keeps large facility ids from overflowing int;
        // facilityId 37 and slotNumber 5 give 37 * 100 + 5 = 3705, and slotNumber is reduced
        // modulo 100 first.
        slot.id = slot.facilityId * (long)FacilityIdShift + (slot.slotNumber % FacilityIdShift);
        // The property setter also stores recipe.Id in mstItemRecipeId.
        slot.MstItemRecipe = recipe;
        slot.startAt = GameTime.Now;
        slot.endAt = GameTime.Now.AddSeconds(recipe.CompleteSeconds(avatar));

        facility.slots.Add(slot);

        return slot;
    }

    /// <summary>
    /// The color is applied after the slot is already in facility.slots, so the listed slot carries
    /// it too.
    /// </summary>
    public static FacilitySlotModel CreateTo(FacilityModel facility, AvatarModel avatar, MstItemRecipe recipe, Model.MstCostumeColor mstCostumeColor)
    {
        var slot = CreateTo(facility, avatar, recipe);
        slot.MstCostumeColorId = mstCostumeColor.Id;

        return slot;
    }

    /// <summary>
    /// Copies the layout fields only: no supplement is set, the recipe is left for lazy lookup, and
    /// the model is not added to any facility.
    /// </summary>
    public static FacilitySlotModel CreateDummyModel(LayoutSlot slotData)
    {
        FacilitySlotModel model = new FacilitySlotModel();
        model.facilityId = slotData.facilityId;
        model.avatarId = slotData.avatarId;
        model.slotNumber = slotData.slotNumber;
        model.id = slotData.id;
        model.mstItemRecipeId = slotData.mstItemRecipeId;
        model.startAt = slotData.startAt;
        model.endAt = slotData.endAt;
        model.completed = slotData.completed;

        return model;
    }
    /// <summary>
    /// The lookup runs again on each read while the cache is still null; the setter keeps the
    /// cached object and the stored id in step.
    /// </summary>
    public MstItemRecipe MstItemRecipe { get { if(mstItemRecipe == null) { mstItemRecipe = global::MstItemRecipe.FindById(this.mstItemRecipeId); } return mstItemRecipe; } private set { mstItemRecipe = value; mstItemRecipeId = value.Id; } }
    /// <summary>
    /// Marks completion locally only, with no server call and no change to endAt.
    /// </summary>
    public void TreeComplete()
    {
        this.completed = true;
    }

    /// <summary>
    /// Local counterpart of ChopTime: finishes the slot now without contacting the server.
    /// </summary>
    public void TreeChopTime()
    {
        this.completed = true;
        this.endAt = GameTime.Now;
    }

    private MstItemRecipe mstItemRecipe;

    public static UniPromise.Promise<UniRx.Unit> Utilize(List<FacilitySlotModel> slots)
    {
        return FacilitySlotApi.Utilize(slots);
    }

    public static UniPromise.Promise<UniRx.Unit> Complete(List<FacilitySlotModel> slots)
    {
        // Each slot is flagged complete only after the server call succeeds.
        return FacilitySlotApi.Complete(slots).Done(_ => {
            slots.ForEach(s => s.completed = true);
        });
    }

    public static UniPromise.Promise<UniRx.Unit> Collect(List<FacilitySlotModel> slots)
    {
        return FacilitySlotApi.Collect(slots);
    }

    public UniPromise.Promise<UniRx.Unit> Alchemize()
    {
        return FacilitySlotApi.Alchemize(this);
    }

    public UniPromise.Promise<UniRx.Unit> ChopTime()
    {
        // Same local effect as TreeChopTime, applied only after the server accepts the request.
        return FacilitySlotApi.ChopTime(this).Done(_ =>
        {
            this.completed = true;
            this.endAt = GameTime.Now;
        });
    }

}
