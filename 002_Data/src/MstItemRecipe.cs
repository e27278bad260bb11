/*
 * Wraps one crafting recipe record and ties it to the item or costume it produces, the facility
 * that runs it, its ingredients and its unlock requirements. Ingredients are converted once, in
 * the constructor. The linked item and costume are looked up lazily and cached on the instance.
 * The static finders search Game.Mst.ItemRecipes, which must be loaded first. isSkillOk checks the
 * combined family skill level against the requirement, and CompleteSeconds scales the base
 * duration by an avatar's work speed.
 */
using System.Collections.Generic;
using System;
using UniLinq;
using Model;
using UnityEngine;


public class MstItemRecipe : IIdentifiedModel
{
    Data.MstItemRecipe data;

    /// <summary>
    /// Cache for the MstItem property; it stays null until a lookup succeeds for an item-type
    /// recipe.
    /// </summary>
    Model.MstItem mstItem;
    
    /// <summary>
    /// Cache for the MstCostume property; it is only filled for costume-type recipes.
    /// </summary>
    Model.MstCostume mstCostume;

    public MstItemRecipe(Data.MstItemRecipe data)
    {
        this.data = data;
        // Ingredients are built once here. The record's ingredient collection must be non-null, or
        // construction fails.
        Ingredients = data.ingredients.Select(d => {
            return new Model.MstItemRecipeIngredient(d);
        }).ToList();
    }

    public int Id {
        get {
            return data.id;
        }
    }

    public int ProductId {
        get {
            return data.productId;
        }
    }

    /// <summary>
    /// Null for recipes not tied to a facility; such recipes never match FindAllRecipeByFacilityID.
    /// </summary>
    public int? MstFacilityId {
        get {
            return data.mstFacilityId;
        }
    }
    
    /// <summary>
    /// 獲得経験値
    /// </summary>
    public int GainedExpPoint {
        get {
            return data.gainedExpPoint;
        }
    }

    /// <summary>
    /// 熟練度
    /// </summary>
    public int GainedSkillPoint {
        get {
            return data.gainedSkillPoint;
        }
    }

    public int ProducedAmount {
        get {
            return data.producedAmount;
        }
    }
    
    /// <summary>
    /// 必要レベル
    /// </summary>
    public int RequiredLevel {
        get {
            return data.requiredLevel;
        }
    }

    /// <summary>
    /// 必要時間
    /// </summary>
    public int RequiredDuration {
        get {
            return data.requiredDuration;
        }
    }
    
    /// <summary>
    /// 必要スキルタイプ
    /// </summary>
    public Skill.Type SkillType {
        get {
            return data.skillType;
        }
    }

    /// <summary>
    /// 必要スキルレベル
    /// </summary>
    public int RequiredSkillLevel {
        get {
            return data.requiredSkillLevel;
        }
    }
    
    /// <summary>
    /// アイテムレシピの材料
    /// </summary>
    public List<Model.MstItemRecipeIngredient> Ingredients { get; protected set; }
    
    /// <summary>
    /// 製作物が衣装であるかを調べます。
    /// </summary>
    /// <value>true if this instance is costume type; otherwise, false.</value>
    public bool IsCostumeType {
        get {
            return data.productType == "Mst::Costume";
        }
    }

    /// <summary>
    /// 製作物がアイテムであるかを調べます。
    /// </summary>
    /// <value>true if this instance is item type; otherwise, false.</value>
    public bool IsItemType {
        get {
            return data.productType == "Mst::Item";
        }
    }

    /// <summary>
    /// ProductItemに紐づくアイテムのデータを抽出
    /// </summary>
    /// <value>The mst item.</value>
    public Model.MstItem MstItem {
        get {
            if (mstItem == null) {
                // For non-item recipes nothing is cached, so the warning is logged again on every
                // read and null is returned.
                if (data.productType == "Mst::Item") {
                    mstItem = Model.MstItem.FindById(this.ProductId);
                } else {
                    Debug.LogWarning("productType is not MstItem!!!");
                }
            }
            return mstItem;
        }
    }
    
    /// <summary>
    /// ProductItemに紐づくCostumeのデータを抽出
    /// </summary>
    /// <value>The mst costume.</value>
    public Model.MstCostume MstCostume {
        get {
            if (IsCostumeType) {

                // The costume is fetched on the first read and kept afterwards; if the fetch
                // returns null, it is tried again on the next read.
                mstCostume = mstCostume ?? Game.Mst.Costumes.FetchById(this.ProductId);
            }

            return mstCostume;
        }
    }

    /// <summary>
    /// 施設毎のレシピを取得
    /// </summary>
    /// <returns>該当する MstItemRecipe のリスト</returns>
    /// <param name="id">MstFacility.id</param>
    public static List<MstItemRecipe> FindAllRecipeByFacilityID(int id)
    {
        // A null MstFacilityId compares unequal to any int, so recipes without a facility are
        // excluded.
        return Game.Mst.ItemRecipes.FindAll(r => r.MstFacilityId == id && r.MstFacilityId != null );
    }

    /// <summary>
    /// レシピをIDから探す
    /// </summary>
    /// <returns>指定したIDの MstItemRecipe</returns>
    /// <param name="id">MstItemRecipe.id</param>
    public static MstItemRecipe FindById(int id)
    {
        return Game.Mst.ItemRecipes.FindById(id);
    }

    /// <summary>
    /// アイテムIDを指定してレシピを探す
    /// </summary>
    /// <returns>指定されたアイテムIDのMstItemRecipe</returns>
    /// <param name="mstItemId">MstItemRecipe.productType = "Mst::Item"に紐づくMstItem.id</param>
    public static MstItemRecipe FindByMstItemId(int mstItemId)
    {
        // The product-type check keeps a costume recipe with the same ProductId from matching an
        // item ID.
        return Game.Mst.ItemRecipes.Find(r => r.data.productType == "Mst::Item" && r.ProductId == mstItemId);
    }

    /// <summary>
    /// コスチュームIDを指定してレシピを探す
    /// </summary>
    /// <returns>指定されたコスチュームIDのMstitemRecipe</returns>
    /// <param name="mstCostumeId">MstItemRecipe.ProductType = "Mst::Costume"に紐づくMstCostume.id</param>
    public static MstItemRecipe FindByMstCostumeId(int mstCostumeId)
    {
        return Game.Mst.ItemRecipes.Find(r => r.data.productType == "Mst::Costume" && r.ProductId == mstCostumeId);
    }

    /// <summary>
    /// 必要レベル指定でレシピを探す
    /// </summary>
    /// <returns>指定されたレベルのMstItemRecipeリスト</returns>
    /// <param name="level">レシピの解放レベル(Level)</param>
    public static List<MstItemRecipe> FindAllRecipeByRequiredLevel(int level)
    {
        // Exact equality: only recipes unlocked at exactly this level are returned, not those from
        // lower levels.
        return Game.Mst.ItemRecipes.FindAll(r => r.RequiredLevel == level);
    }

    /// <summary>
    /// レシピのスキルレベル解放判定
    /// </summary>
    /// <returns><c>true</c>条件を満たしている<c>false</c>満たしていない</returns>
    /// <param name="avatarAll">自分が持っているAvatarModelのすべてのリスト</param>
    public bool isSkillOk(List<AvatarModel> avatarAll)
    {
        // スキル指定が無い場合は解放する
        if (SkillType == Skill.Type.None) {
            // A recipe with no required skill type is always unlocked, whatever the avatars.
            return true;
        }
        // The calculator is rebuilt from the full avatar list on each call, so the result reflects
        // the list passed in right now.
        FamilySkillCalculator familySkillCal = new FamilySkillCalculator(avatarAll);
        int currentSkillLevel = familySkillCal[SkillType];
        // Meeting the required level exactly counts as unlocked: skill 3 against a requirement of
        // 3 gives true.
        return currentSkillLevel >= RequiredSkillLevel;
    }

    /// <summary>
    /// レシピから製作時間を求める
    /// </summary>
    /// <returns>製作時間（秒）</returns>
    /// <param name="avatar">アバター</param>
    public double CompleteSeconds(AvatarModel avatar = null)
    {
        // Base time is RequiredDuration; with no avatar, it is returned unchanged after flooring.
        var result = (double)this.RequiredDuration;
        if (avatar != null) {
            // A higher WorkVelocity shortens the time. Example: 120 with velocity 1.5 gives 80;
            // 100 with 1.5 gives 66.67.
            result = result / avatar.ability.WorkVelocity;
        }
        // Rounds down to whole seconds, so the 66.67 above becomes 66.
        return Math.Floor((double)result);
    }
}
