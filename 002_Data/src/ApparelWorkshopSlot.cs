/*
 * Runs costume production in a workshop slot and hands out the finished costume. CostumeUtilize
 * checks, in order, that the slot is waiting, that the recipe matches, the avatars' skill and the
 * item stock. With enough items it builds a new slot model, queues the utilize request, deducts
 * ingredients and starts the timer. With too few it opens a crystal dialog whose accept callback
 * starts the same steps through Alchemize. Collect grants exp and the costume once the slot is
 * complete, then drops the slot model. The apparel facility's notification is set on load and on
 * utilize, and canceled when time is chopped.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class ApparelWorkshopSlot : FacilitySlot
{
    #region Private Properties (1)

    /// <summary>
    /// Casts the base facility; the result is null when the facility is not an ApparelFacility, and
    /// SetNotification and CancelNotification are called on it without a check.
    /// </summary>
    private ApparelFacility Apparel
    {
        get
        {
            return facility as ApparelFacility;
        }
    }

    #endregion Private Properties

    #region Public Properties (2)

    /// <summary>
    /// Null unless the facility is a workshop and the slot holds a recipe; otherwise the costume
    /// master row whose id is the recipe's ProductId.
    /// </summary>
    public Model.MstCostume ProducingCostume
    {
        get
        {
            if (facility.Category != Model.FacilityCategory.Workshop || slotModel.MstItemRecipe == null)
            {
                return null;
            }

            return Game.Mst.Costumes.FetchById(slotModel.MstItemRecipe.ProductId);
        }
    }

    /// <summary>
    /// Also null when the slot has no color id; InstantiateProduct passes this value to the product
    /// icon.
    /// </summary>
    public Model.MstCostumeColor ProducingCostumeColor
    {
        get
        {
            if (facility.Category != Model.FacilityCategory.Workshop || slotModel.MstItemRecipe == null || slotModel.MstCostumeColorId == null)
            {
                return null;
            }

            return Game.Mst.CostumeColors.FetchById(slotModel.MstCostumeColorId.Value);
        }
    }

    #endregion Public Properties

    #region Public Methods (7)

    public override void Initialize(UtilityFacilityBase facility, FacilitySlotModel facilitySlotModel)
    {
        base.Initialize(facility, facilitySlotModel);

        // Restores the notification for a slot that was already producing when it was set up.
        if (IsUtilizing)
        {
            Apparel.SetNotification(slotModel);
        }
    }

    /// <summary>
    /// Each failed check calls onCancel and returns before any item is touched. A shortage also
    /// calls onCancel at once, although the crystal dialog it opens may still start production
    /// later and then calls onAlchemizeExecute.
    /// </summary>
    public void CostumeUtilize(MstItemRecipe mstItemRecipe, AvatarModel avatarModel, Model.MstCostumeColor mstCostumeColor, System.Action onSuccess = null, System.Action onCancel = null, System.Action onAlchemizeExecute = null)
    {
        if (!IsWaiting)
        {
            if (onCancel != null)
            {
                onCancel();
            }
            return;
        }

        if (!IsRecipeMatch(mstItemRecipe))
        {
            if (onCancel != null)
            {
                onCancel();
            }
            return;
        }

        if (!mstItemRecipe.isSkillOk(SingletonBehaviour<AvatarManager>.Instance.Collection))
        {
            SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessage(Localization.Get("ApparelWorkshopSlot.Skill.NotEnough"), transform.position, SeType.Normal);
            if (onCancel != null)
            {
                onCancel();
            }
            return;
        }

        if (!Game.User.Items.IsEnough(mstItemRecipe))
        {
            CostumeAlchemize(mstItemRecipe, avatarModel, mstCostumeColor, onAlchemizeExecute);
            if (onCancel != null)
            {
                onCancel();
            }
            return;
        }

        // slotModel is replaced before the request is queued, so the queued request, the timer and
        // the notification all see the new recipe, avatar and color.
        slotModel = FacilitySlotModel.CreateTo(facility.Model, avatar: avatarModel,
            recipe: mstItemRecipe, mstCostumeColor: mstCostumeColor);

        SlotRequestQueue.Utilize(slotModel, OnUtilizeSuccess);

        // Ingredients are deducted locally right after queuing, without waiting for the request's
        // result.
        foreach (var material in mstItemRecipe.Ingredients)
        {
            Game.User.Items.UseItem(material.MstItemId, material.Amount);
        }

        SetRemainingTimer();
        OnUtilize(mstItemRecipe, avatarModel);
        // The final false marks the plain path; CostumeAlchemize passes true.
        facility.OnUtilized(mstItemRecipe, avatarModel, false);

        if (onSuccess != null)
        {
            onSuccess();
        }
    }

    private void CostumeAlchemize(MstItemRecipe mstItemRecipe, AvatarModel avatarModel, Model.MstCostumeColor mstCostumeColor, System.Action onExecute = null)
    {
        // The dialog supplies the crystal cost for the missing ingredients; it is read once here
        // and captured by the accept callback.
        var shortageItemDialog = ShortageItemDialog.Generate(Localization.Get("ShortageItemDialog.Notice"),
            Localization.Get("ApparelWorkshopSlot.UserCrystal.Yes"),
            Localization.Get("ApparelWorkshopSlot.UserCrystal.No"),
            mstItemRecipe, string.Empty);

        var needCrystal = shortageItemDialog.NeedCrystalAmount;
        // Runs only when the player accepts using crystals; applyMethod receives that cost once
        // Alchemize succeeds.
        shortageItemDialog.onUseCrystal = applyMethod =>
        {
            slotModel = FacilitySlotModel.CreateTo(facility.Model, avatar: avatarModel,
                recipe: mstItemRecipe, mstCostumeColor: mstCostumeColor);

            slotModel.Alchemize().Done(_ =>
            {
                applyMethod(needCrystal, Vector3.zero);
            }).AddTo(this);

            var items = Game.User.Items;
            foreach (var material in mstItemRecipe.Ingredients)
            {
                var item = items.FindByMstID(material.MstItemId);
                var ownAmount = item.amount;
                var needAmount = material.Amount;
                // Consumes what is owned, capped at the recipe amount; owning 2 of a needed 5 uses
                // 2, owning 7 uses 5.
                var useAmount = ownAmount > needAmount ? needAmount : ownAmount;
                items.UseItem(material.MstItemId, useAmount);
            }

            SetRemainingTimer();
            OnUtilize(mstItemRecipe, avatarModel);
            facility.OnUtilized(mstItemRecipe, avatarModel, true);

            if (onExecute != null)
            {
                onExecute();
            }
        };
    }

    protected override void OnUtilize(MstItemRecipe mstItemRecipe, AvatarModel avatarModel)
    {
        base.OnUtilize(mstItemRecipe, avatarModel);
        Apparel.SetNotification(slotModel);
    }

    public override bool Collect()
    {
        // A slot that is not complete returns false and changes nothing.
        if (!slotModel.IsCompleted)
        {
            return false;
        }

        MstItemRecipe mstItemRecipe = slotModel.MstItemRecipe;
        // Room for one more costume is required; when full, a popup is shown and the slot stays
        // intact so it can be collected later.
        if (!Game.User.Costumes.CanObtain(1))
        {
            SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessage(Localization.Get("ApparelWorkshopSlot.InventoryMax"), transform.position, SeType.Normal);
            return false;
        }

        // Achievement, exp and costume are granted locally, with the homing icons launched from
        // the slot's screen position.
        IngameController.Instance.Achieve(Model.MstAchievement.Categories.CollectRecipe, 1, facility.MstData.Id);
        var pos = SingletonBehaviour<IconLauncher>.Instance.WorldToUIPoint(transform);

        IngameController.Instance.AddExp(mstItemRecipe.GainedExpPoint, pos, IconLauncher.Type.Homing);

        Model.MstCostume mstCostume = Game.Mst.Costumes.FetchById(mstItemRecipe.ProductId);
        // Reads the color id from the slot's supplement with .Value, so a color must have been
        // stored with the recipe.
        Model.MstCostumeColor mstCostumeColor = Game.Mst.CostumeColors.FetchById(slotModel.supplement.mstCostumeColorId.Value);

        IngameController.Instance.ObtainCostumeWithHomingIcon(
            mstCostume,
            mstCostumeColor, 1, pos);

        // The collect request is queued with an empty callback, and the slot model is removed from
        // the facility's list and cleared right away.
        SlotRequestQueue.Collect(slotModel, () => { });

        facility.Model.slots.Remove(slotModel);
        slotModel = null;

        OnCollecte();
        facility.OnCollected();
        return true;
    }

    public override void OnChopTime(int needCrystal, System.Action<int, Vector3> applyMethod)
    {
        // The notification is canceled before the base class shortens the timer.
        Apparel.CancelNotification(slotModel);
        base.OnChopTime(needCrystal, applyMethod);
    }

    protected override void InstantiateProduct()
    {
        // At most one product icon per slot; nothing is placed when no production point is
        // returned.
        if (product != null)
        {
            return;
        }

        GameObject pos = facility.GetEmptyProductionPoint();
        if (pos == null)
        {
            return;
        }

        product = FacilityProduct.InstantiateTo(pos.transform, parent: facility);
        product.Initialize(ProducingCostume, ProducingCostumeColor, OnProductTapped);
    }

    #endregion Public Methods
}
