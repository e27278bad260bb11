/*
 * A manufacturer facility's production slot that keeps the facility's notification for the slot in
 * step with production. The notification is set on restore and when production starts, and
 * cancelled before a time shortening finishes the slot early.
 */
using UnityEngine;
using System;
using Model;

public class ManufacturerSlot : FacilitySlot
{
    private ManufacturerFacility Manufacturer
    {
        get
        {
            return this.facility as ManufacturerFacility;
        }
    }

    public override void Initialize(UtilityFacilityBase facility, FacilitySlotModel facilitySlotModel)
    {
        base.Initialize(facility, facilitySlotModel);

        if (this.IsUtilizing)
        {
            this.Manufacturer.SetNotification(slotModel);
        }
    }

    protected override void OnUtilize(MstItemRecipe mstItemRecipe, AvatarModel avatarModel)
    {
        base.OnUtilize(mstItemRecipe, avatarModel);
        this.Manufacturer.SetNotification(this.slotModel);
    }

    public override void OnChopTime(int needCrystal, Action<int, Vector3> applyMethod)
    {
        Manufacturer.CancelNotification(slotModel);
        base.OnChopTime(needCrystal, applyMethod);
    }
}
