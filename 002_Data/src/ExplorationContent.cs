/*
 * Shows one recipe's item as an obtainable result. The icon loads asynchronously and is greyed,
 * with a skill-shortage marker, when isSkillFul is false; a rarity label shows the required skill
 * level. The InventoryItem on the same object is bound to the user's held item of that kind.
 */
using UnityEngine;

public class ExplorationContent : MonoBehaviour
{
	private MstItemRecipe recipe;
	private bool isSkillFul;

	[SerializeField]
	private UI2DSprite icon;
	[SerializeField]
	private GameObject skillPoor;
	[SerializeField]
	private UILabel rareLabel;

	public MstItemRecipe Recipe
	{
		get
		{
			return this.recipe;
		}
	}

	public bool IsSkillFul
	{
		get
		{
			return this.isSkillFul;
		}
	}

	public void Initialize(MstItemRecipe recipe, bool isSkillFul)
	{
		this.recipe = recipe;
		this.isSkillFul = isSkillFul;

		SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(recipe.MstItem.ImagePath, delegate(Sprite sprite)
		{
			this.icon.sprite2D = sprite;
		});

		if (!isSkillFul)
		{
			this.icon.color = Color.gray;
		}

		skillPoor.SetActive(!isSkillFul);

		SetRareLabel();

		var itemModel = Game.User.Items.FindByMstID(recipe.MstItem.Id);
		var item = GetComponent<InventoryItem>();
		item.Initialize(itemModel);
	}

	private void SetRareLabel()
	{
		int reqSkill = recipe.RequiredSkillLevel;

		// A required skill level of zero hides the rarity label.
		if (reqSkill == 0)
		{
			rareLabel.gameObject.SetActive(false);
		}
		else
		{
			rareLabel.gameObject.SetActive(true);
			rareLabel.text = Localization.Format("ExplorationContent.Rare", reqSkill);
		}
	}
}
