/*
 * Tracks one explorer of an exploration facility and turns its returned finds into tappable
 * products on the facility. Initialize, when the explorer has already returned, or OnCompleted
 * creates up to two FacilityProduct objects: one for the obtained item at a production point, and
 * one for the drop (an item or crystals) at a drop point. Tapping a product routes to
 * CollectObtainItem or CollectDropItem. Those grant the reward, mark the explorer model as
 * collected, destroy the product and call the optional onCollectItem callback. Clear destroys
 * whatever products remain.
 */
using UnityEngine;
using UniRx;
using System;
using Model;

public class ExplorationSlot {
    protected FacilityModel.Explorer explorer;
    protected FacilityProduct obtainProduct;
    protected FacilityProduct dropProduct;
    protected ExplorationFacility facility;
    /// <summary>
    /// Optional callback run after each successful collection of either product; when it is null,
    /// nothing is notified.
    /// </summary>
    System.Action onCollectItem;

    public FacilityModel.Explorer Explorer
    {
        get
        {
            return this.explorer;
        }
    }

    public ExplorationSlot()
    {
    }

    public void Initialize(ExplorationFacility facility, FacilityModel.Explorer explorerModel, System.Action onCollectItem = null)
    {
        this.facility = facility;
        this.explorer = explorerModel;
        this.onCollectItem= onCollectItem;

        // An explorer that has already returned shows its products at once; otherwise they wait
        // for OnCompleted.
        if (this.explorer.IsReturn)
        {
            this.InstantiateProducts();
        }
    }

    public void OnCompleted()
    {
        // Skill points are granted before the products appear; an explorer without an avatar only
        // gets its products.
        if (this.Explorer.Avatar != null)
        {
            this.GainedSkillPoint(this.Explorer.Avatar);
        }
        this.InstantiateProducts();
    }

    /// <summary>
    /// A product is created only when the explorer model reports that item and the facility has a
    /// free point for it. With no free point the field stays null, and the matching Collect method
    /// then returns false.
    /// </summary>
    private void InstantiateProducts()
    {
        if (this.explorer.IsExistObtainItem)
        {
            GameObject productionPoint = this.facility.GetEmptyProductionPoint();
            if (productionPoint != null)
            {
                this.obtainProduct = FacilityProduct.InstantiateTo(productionPoint.transform, this.facility);
                this.obtainProduct.Initialize(this.explorer.ObtainMstItem, new System.Action<FacilityProduct>(this.OnProductTapped));
            }
        }
        if (this.explorer.IsExistDropItem)
        {
            GameObject dropPoint = this.facility.GetEmptyDropPoint();
            if (dropPoint != null)
            {
                this.dropProduct = FacilityProduct.InstantiateTo(dropPoint.transform, this.facility);
                // A crystal drop is set up without an item record; both kinds of drop share
                // OnDropTapped.
                if (this.explorer.IsDropCrystal)
                {
                    this.dropProduct.InitializeAsCrystal(new System.Action<FacilityProduct>(this.OnDropTapped));
                }
                else
                {
                    this.dropProduct.Initialize(this.explorer.DropMstItem, new System.Action<FacilityProduct>(this.OnDropTapped));
                }
            }
        }
    }

    private void OnProductTapped(FacilityProduct product)
    {
        this.CollectObtainItem();
    }

    private void OnDropTapped(FacilityProduct product)
    {
        this.CollectDropItem();
    }

    public bool CollectObtainItem()
    {
        // While the facility has a network lock set, collection is refused and the product stays
        // in place so it can be tapped again.
        if (this.facility.NetworkLock)
        {
            return false;
        }
        if (this.explorer == null || this.obtainProduct == null)
        {
            return false;
        }
        if (!this.explorer.IsExistObtainItem)
        {
            return false;
        }
        // The product is kept in a local so its screen position can still be read for the homing
        // icons; the field is destroyed and cleared only after the rewards are granted.
        FacilityProduct facilityProduct = this.obtainProduct;
        MstItemRecipe obtainRecipe = this.explorer.ObtainRecipe;
        if (obtainRecipe == null)
        {
            Debug.Log("MstItemRecipe not found");
            return false;
        }
        MstItem obtainMstItem = this.explorer.ObtainMstItem;
        // Stops before any reward or model change when storage can't take the recipe's
        // ProducedAmount; CheckInventory has already shown the full-storage notice.
        if (!this.CheckInventory(obtainMstItem, obtainRecipe.ProducedAmount))
        {
            return false;
        }
        IngameController.Instance.Achieve(MstAchievement.Categories.CollectRecipe, 1, new int?(this.facility.MstData.Id));
        // The explorer model is marked as collected before the experience and the item are handed
        // out.
        this.explorer.CollectObtainItem();
        Vector3 p = SingletonBehaviour<IconLauncher>.Instance.WorldToUIPoint(facilityProduct.transform);
        IngameController.Instance.AddExp(obtainRecipe.GainedExpPoint, p, IconLauncher.Type.Homing);
        IngameController.Instance.ObtainItemWithHomingIcon(obtainMstItem, obtainRecipe.ProducedAmount, p);
        UnityEngine.Object.Destroy(this.obtainProduct.gameObject);
        this.obtainProduct = null;
        if (this.onCollectItem != null)
        {
            this.onCollectItem();
        }
        return true;
    }

    public bool CollectDropItem()
    {
        if (this.facility.NetworkLock)
        {
            return false;
        }
        if (this.explorer == null || this.dropProduct == null)
        {
            return false;
        }
        if (!this.explorer.IsExistDropItem)
        {
            return false;
        }
        FacilityProduct facilityProduct = this.dropProduct;
        // Crystal drops skip the inventory check, while an item drop always gives exactly one unit
        // and is checked against storage first.
        if (this.explorer.IsDropCrystal)
        {
            int value = this.explorer.Drop.Crystal.Value;
            Vector3 p = SingletonBehaviour<IconLauncher>.Instance.WorldToUIPoint(facilityProduct.transform);
            IngameController.Instance.ObtainCrystalWithHomingIcon(value, p);
        }
        else
        {
            int amount = 1;
            MstItem dropMstItem = this.explorer.DropMstItem;
            if (!this.CheckInventory(dropMstItem, amount))
            {
                return false;
            }
            Vector3 p2 = SingletonBehaviour<IconLauncher>.Instance.WorldToUIPoint(facilityProduct.transform);
            IngameController.Instance.ObtainItemWithHomingIcon(dropMstItem, amount, p2);
        }
        this.explorer.CollectDropItem();
        UnityEngine.Object.Destroy(this.dropProduct.gameObject);
        this.dropProduct = null;
        if (this.onCollectItem != null)
        {
            this.onCollectItem();
        }
        return true;
    }

    /// <summary>
    /// Returns whether the user's items can take amount more of mstItem. When they can't, it shows
    /// the barn-full or silo-full message at the facility, chosen by where the item is stored.
    /// </summary>
    private bool CheckInventory(MstItem mstItem, int amount)
    {
        if (!Game.User.Items.CanObtain(mstItem, amount))
        {
            string text;
            if (mstItem.Stored == ItemStoreType.InBarn)
            {
                text = Localization.Get("FieldMessage.BarnInventoryMax");
            }
            else
            {
                text = Localization.Get("FieldMessage.SiloInventoryMax");
            }
            SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessage(text, this.facility.transform.position, SeType.Normal);
            return false;
        }
        return true;
    }

    public void GainedSkillPoint(AvatarModel avatar)
    {
        MstItemRecipe obtainRecipe = this.Explorer.ObtainRecipe;
        // The points come from the recipe's base skill points scaled by the avatar's intelligence
        // through Skill.GainedSkillPoint. If SkillPointAddition reports a level-up, a skill-up
        // message is added and the avatar's skill record is refreshed.
        int gainedPoint = Skill.GainedSkillPoint(obtainRecipe.GainedSkillPoint, avatar.ability.intelligence);
        Skill.Type skillType = obtainRecipe.SkillType;
        bool leveledUp = avatar.skill.SkillPointAddition(skillType, gainedPoint);
        if (leveledUp)
        {
            string skillName = AvatarDecorator.SkillText(skillType);
            string message = Localization.Format("SimpleMessage.SkillUp", new object[]
            {
                avatar.name,
                skillName
            });
            SingletonBehaviour<SimpleMessageNotifier>.Instance.AddWithAvatarCategory(avatar.id.Value, message, SimpleMessage.Pattern.Default);
            avatar.UpdateSkillRecord();
        }
        Debug.Log("SkillPoint(Explorer):" + gainedPoint);
    }

    public void Clear()
    {
        if (this.obtainProduct != null && this.obtainProduct.gameObject != null)
        {
            // The product is detached first because Destroy only takes effect at the end of the
            // frame; until then it would still sit under its point.
            this.obtainProduct.transform.parent = null;
            UnityEngine.Object.Destroy(this.obtainProduct.gameObject);
            this.obtainProduct = null;
        }
        if (this.dropProduct != null && this.dropProduct.gameObject != null)
        {
            this.dropProduct.transform.parent = null;
            UnityEngine.Object.Destroy(this.dropProduct.gameObject);
            this.dropProduct = null;
        }
    }
}
