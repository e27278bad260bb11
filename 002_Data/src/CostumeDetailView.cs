/*
 * Fills a costume detail popup and keeps it pinned next to a target transform. Initialize looks up
 * the costume's crafting recipe and writes the name, rarity, required tailoring skill and craft
 * time. Depending on ShowType, it then fills either the ingredient grid or the description text,
 * and it sets the gender icon. Update repeats the placement every frame, so the popup follows the
 * target. A mannequin panel can be opened as a child and is reused once created.
 */
using UnityEngine;

public class CostumeDetailView : BaseUI
{
	public enum ShowType {
		Ingredient,
		Description,
	}

	public enum Pivot {
		Left,
		Right,
	}

	private Model.MstCostume mstCostume;
	private Transform target;
	/// <summary>
	/// Created on the first OpenMannequinPanel call and kept after CloseMannequinPanel, so later
	/// opens take the reload branch.
	/// </summary>
	private MannequinPanel mannequinPanel;

	[SerializeField]
	private Prefab ingredientItemPrefab;

	[SerializeField]
	private UIGrid grid;

	[SerializeField]
	private Transform leftPosition;

	[SerializeField]
	private Transform rightPosition;

	[SerializeField]
	private Transform mannequinLeftPos;

	[SerializeField]
	private Transform mannequinRightPos;

	[SerializeField]
	private UILabel nameLabel;

	[SerializeField]
	private UILabel skillLabel;

	[SerializeField]
	private UILabel durationLabel;

	[SerializeField]
	private UILabel dressCodeLabel;

	[SerializeField]
	private UILabel descriptionLabel;

	[SerializeField]
	private UISprite maleIconSprite;

	[SerializeField]
	private UISprite femaleIconSprite;

	public Vector3 offset;


	public void Initialize(Model.MstCostume mstCostume, Transform target, ShowType shopType)
	{
		this.mstCostume = mstCostume;
		this.target = target;

		// May be null; UpdateLabel then shows "-" for skill and duration.
		var recipe = MstItemRecipe.FindByMstCostumeId(mstCostume.Id);

		UpdateLabel(recipe);

		switch(shopType)
		{
		case ShowType.Ingredient:
			CreateIngredientItems(recipe);
			break;
		case ShowType.Description:
			SetDescriptionLabel();
			break;
		default:
			break;
		}

		SetGenderIcon();

		ApplyPosition();
	}

	/// <summary>
	/// Moves the inner mainPanel, not this view, to the local position of the chosen anchor; any
	/// other value leaves it in place.
	/// </summary>
	public void ChangePivot(Pivot pivot)
	{
		switch(pivot)
		{
		case Pivot.Left:
			mainPanel.transform.localPosition = leftPosition.localPosition;
			break;
		case Pivot.Right:
			mainPanel.transform.localPosition = rightPosition.localPosition;
			break;
		default:
			break;
		}
	}

	private void UpdateLabel(MstItemRecipe recipe)
	{
		nameLabel.text = mstCostume.Name;
		dressCodeLabel.text = mstCostume.Rarity.ToString ();

		if (recipe == null) {
			skillLabel.text = "-";
			durationLabel.text = "-";
			return;
		}

		// 必要裁縫術　表示
		string requiredSkillLevel = string.Empty;
		// Level 0 means no skill is needed, so the "none" name is shown instead of tailoring plus
		// a level.
		if (recipe.RequiredSkillLevel == 0)
		{
			requiredSkillLevel = Localization.Get("SkillName.None");
		}
		else
		{
			requiredSkillLevel = AvatarDecorator.SkillText(Skill.Type.Tailoring);
			requiredSkillLevel += AvatarDecorator.SkillLevelText(recipe.RequiredSkillLevel);
		}
		this.skillLabel.text = requiredSkillLevel;
		// Red marks that the avatar collection does not meet the recipe's skill requirement.
		if(recipe.isSkillOk(SingletonBehaviour<AvatarManager>.Instance.Collection))
		{
			skillLabel.color = Color.black;
		}
		else
		{
			skillLabel.color = Color.red;
		}

		// かかる時間
		int seconds = (int)recipe.CompleteSeconds(null);
		this.durationLabel.text = GameTimeHelper.GetTimeText (seconds, false);
	}

	private void SetGenderIcon()
	{
		bool gender = mstCostume.Gender == AvatarModel.Gender.Male;
		this.maleIconSprite.gameObject.SetActive(gender);
		this.femaleIconSprite.gameObject.SetActive(!gender);
	}

	private void SetDescriptionLabel()
	{
		descriptionLabel.enabled = true;
		// Text comes from the item the pattern id points to; without one, default costumes get a
		// localized prefix before the name and others show only the name.
		var pattern = Model.MstItem.FindById(mstCostume.CostumePatternId);

		//@Server ProductCategory = 0の場合は、アイテムなし。現状はデフォルト衣装の場合に登場。
		if(pattern != null)
		{
			descriptionLabel.text = pattern.Description;
		}
		else if(mstCostume.IsDefaultCostume)
		{
			descriptionLabel.text = Localization.Get("DefaultCostume.Description") + mstCostume.Name;
		}
		else
		{
			descriptionLabel.text = mstCostume.Name;
		}
	}

	private void CreateIngredientItems(MstItemRecipe recipe)
	{
		// Old rows are removed first so a second Initialize does not stack rows from the previous
		// costume.
		Util.DeleteAllChildren(grid.transform);

		foreach (var data in recipe.Ingredients)
		{
			var item = Util.InstantiateTo<IngredientItem>(grid.gameObject, ingredientItemPrefab);
			var itemModel = Game.User.Items.FindByMstID(data.MstItemId);
			item.Initialize(itemModel, data.Amount);
		}

		grid.repositionNow = true;
		grid.Reposition();
	}

	private void ApplyPosition()
	{
		if(target == null)
		{
			return;
		}

		// The target's world position is expressed in the parent's space and then shifted by
		// offset, so offset is in local units.
		Vector3 targetLocalPos = this.transform.parent.InverseTransformPoint(target.position);
		targetLocalPos += offset;
		this.transform.localPosition = targetLocalPos;
	}

	private void Update()
	{
		ApplyPosition();
	}



	public void OpenMannequinPanel(Model.MstCostume mstCostume, Model.MstCostumeColor mstCostumeColor)
	{
		// An existing panel is only reloaded with the new costume and color; it is neither
		// reopened nor repositioned here.
		if(mannequinPanel != null)
		{
			mannequinPanel.LoadAvatar(mstCostume, mstCostumeColor);
			return;
		}

		mannequinPanel = SingletonBehaviour<UIManager>.Instance.GenerateUI<MannequinPanel>();
		this.AddChild(mannequinPanel);
		mannequinPanel.Initialize(mstCostume, mstCostumeColor);
		mannequinPanel.Open();

		// 一枚絵よりも上になるように
		mannequinPanel.BaseRenderQueue = 6000;

		Vector3 thisPos = UIManager.WorldToScreenPoint(this.transform.position);
		// Compares this view's screen x with the screen x of the world origin; at or left of it
		// the panel goes to the right anchor, otherwise to the left.
		if(thisPos.x <= UIManager.WorldToScreenPoint(Vector3.zero).x)
		{
			mannequinPanel.transform.localPosition = mannequinRightPos.transform.localPosition;
		}
		else
		{
			mannequinPanel.transform.localPosition = mannequinLeftPos.transform.localPosition;
		}
	}

	public void CloseMannequinPanel()
	{
		if(mannequinPanel != null)
		{
			mannequinPanel.Close();
		}
	}
}
