/*
 * Fills a recipe detail panel with several parts: ingredient rows in a grid, the product's owned
 * amount and name, and the required skill. The skill is coloured by whether the avatar collection
 * meets it. The panel also shows the completion time for the given avatar, and a dress-code rarity
 * for costume recipes only, which also shifts the bottom row sideways. The two size properties let
 * callers read the background's dimensions.
 */
using UnityEngine;
using Model;

public class ProduceDetailUI : MonoBehaviour
{
    [SerializeField]
    UIGrid grid;

	[SerializeField]
    UILabel itemLabel;
	
	[SerializeField]
    UILabel skillNameLabel;
	
	[SerializeField]
    UILabel durationLabel;
	
	[SerializeField]
    UILabel inventoryItemAmountLabel;

    [SerializeField]
    UILabel dressCodeLabel;
	
	[SerializeField]
    Prefab ingredientItemPrefab;

	[SerializeField]
    UISprite background;

	[SerializeField]
	GameObject dressCode;
	
	[SerializeField]
	GameObject bottomList;

	[SerializeField]
	float bottomListXWithDressCode;
	
	[SerializeField]
	float bottomListX = 40.0f;
	
	/// <summary>
	/// Returns -1 when no background sprite is assigned, so callers can tell a missing sprite from
	/// a real size.
	/// </summary>
	public float BackgroundWidth {
		get{
			if(background != null){
				return background.width;
			}
			return -1;
		}
	}
	
	public float BackgroundHeight {
		get{
			if(background != null){
				return background.height;
			}
			return -1;
		}
	}

    public void Initialize(MstItemRecipe recipe, AvatarModel avatar = null)
    {
        var ingredients = recipe.Ingredients;
        var ingredientCount = ingredients.Count;

        // Clearing the grid first keeps rows from a previously shown recipe from piling up when
        // Initialize runs again on the same panel.
        Util.DeleteAllChildren(grid.transform);
        for (var i = 0; i < ingredientCount; i++)
        {
            var item = Util.InstantiateTo<IngredientItem>(grid.gameObject, ingredientItemPrefab);
            var inventoryItem = Game.User.Items.FindByMstID(ingredients[i].MstItemId);
            item.Initialize(inventoryItem, ingredients[i].Amount);
        }
        grid.repositionNow = true;
        grid.Reposition();

        // When the recipe is neither item nor costume type, the amount stays 0 and the name stays
        // empty.
        var amount = 0;
        var itemName = string.Empty;
        if (recipe.IsItemType)
        {
            var inventoryItem = Game.User.Items.FindByMstID(recipe.MstItem.Id);
            amount = inventoryItem.amount;
            itemName = recipe.MstItem.Name;
        }
        else if (recipe.IsCostumeType)
        {
            var inventoryCostume = Game.User.Costumes.FindByMstCostume(recipe.MstCostume);
            amount = inventoryCostume.TotalAmount;
            itemName = recipe.MstCostume.Name;
        }
        inventoryItemAmountLabel.text = amount.ToString();
        
        itemLabel.text = itemName;
        
        var skillName = AvatarDecorator.SkillText(recipe.SkillType);
		// A required level of 0 swaps the skill name for the localized "none" text, while the
		// level text is still appended after a full-width space.
		if(recipe.RequiredSkillLevel == 0){
			skillName = Localization.Get("SkillName.None");
		}
        var skillLevelName = AvatarDecorator.SkillLevelText(recipe.RequiredSkillLevel);
        skillNameLabel.text = skillName + "　" + skillLevelName;
		if(recipe.isSkillOk(SingletonBehaviour<AvatarManager>.Instance.Collection)){
			skillNameLabel.color = Color.black;
		} else {
			skillNameLabel.color = Color.red;
		}

        // The completion time is truncated to whole seconds before it is formatted.
        var seconds = (int)recipe.CompleteSeconds(avatar);
        durationLabel.text = GameTimeHelper.GetTimeText(seconds, false, false);

        // Vector3 is a struct, so the position is copied, edited and assigned back; editing the
        // copy alone would not move the list.
        var bottomPosition = bottomList.transform.localPosition;
        if(recipe.IsCostumeType){
            dressCodeLabel.text = recipe.MstCostume.Rarity.ToString();
            bottomPosition.x = bottomListXWithDressCode;
        }else{
            bottomPosition.x = bottomListX;
        }
		bottomList.transform.localPosition = bottomPosition;
        dressCode.SetActive(recipe.IsCostumeType);
    }
}
