/*
 * Confirms a new exploration at a facility, or shows one that is already running. It lists the
 * recipes the user's level unlocks, marked by whether the avatars' family skill reaches each, and
 * the explorers with their tools. With a RemainingCounter it shows the running exploration's
 * countdown and title instead of the confirm buttons. Without one, OK checks tool stock, then
 * either consumes the tools and raises onQuestOk, or opens a shortage dialog that hands crystal
 * payment to onShortageDialogOk. Crystal time shortening is passed on to onShortenButtonOk.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Model;

public class ExplorationWindow : ConfirmWindow
{
	[SerializeField]
	private UIGrid obtainItemGrid;
	[SerializeField]
	private UIGrid workAvatarGrid;
	[SerializeField]
	private Prefab itemContentPrefab;
	[SerializeField]
	private Prefab avatarContentPrefab;
	[SerializeField]
	private GameObject confirmButtons;
	[SerializeField]
	private GameObject remainingTimePosition;
	[SerializeField]
	private UIScrollView scrollView;

	//使用するアイテム
	private ItemModel toolItemModel;
	//使用する数
	private int requiredToolAmount;
	private FacilityModel facility;

	public Action onQuestOk;
	public Action <int,Action<int,Vector3>>onShortageDialogOk;
	public Action<int,Action<int,Vector3>>onShortenButtonOk;

	public void Initialize(List<FacilityModel.Explorer> explorers, FacilityModel facility, RemainingCounter counter)
	{
		this.facility = facility;

		// Each explorer with useTool set needs one tool item, so three explorers with two tools
		// give a requiredToolAmount of 2.
		foreach (var x in explorers)
		{
			if (x.useTool)
			{
				requiredToolAmount++;
			}
		}

		int itemId = FacilityModel.Explorer.ToolItemId(facility.mstFacilityId);
		toolItemModel = Game.User.Items.FindByMstID(itemId);

		InitializeObtainView();
		InitializeAvatarsView(explorers);

		// A counter means the exploration is already running.
		if (counter != null)
		{
			confirmButtons.SetActive(false);
			InitializeRemainingTime(counter);
			SetExploringWindowTitle();
		}
		else
		{
			onOK = OnQuestOk;
			var time = explorers[0].GoingDuration;
			// The first explorer's GoingDuration is divided by 60 in integer arithmetic, so 150
			// becomes 2.
			descriptionLabel.text = Localization.Format("ExplorationWindow.ReturnAt",time / 60);
		}
	}

	private void InitializeRemainingTime(RemainingCounter counter)
	{
		if (counter == null) return;
		var remainingTime = SingletonBehaviour<UIManager>.Instance.GenerateUI<RemainingTime>("QuestRemainingTime");
		remainingTime.Initialize(counter);
		remainingTime.OnCrystalUsed = OnChopTime;
		AddChild(remainingTime, true);
		remainingTime.BaseDepth += 1;
		Util.Reparent(remainingTimePosition, remainingTime.gameObject);
	}

	private void InitializeAvatarsView(List<FacilityModel.Explorer> explorers)
	{
		foreach (FacilityModel.Explorer x in explorers)
		{
			var content = Util.InstantiateTo<ExplorerContent>(workAvatarGrid.gameObject, avatarContentPrefab);
			content.Initialize(x, facility.MstFacility);
		}

		workAvatarGrid.repositionNow = true;
	}

	private void InitializeObtainView()
	{
		var calc = new FamilySkillCalculator(SingletonBehaviour<AvatarManager>.Instance.Collection);
		var recipeList = MstItemRecipe.FindAllRecipeByFacilityID(facility.mstFacilityId);

		foreach (var recipe in recipeList)
		{
			int level = IngameController.Instance.User.Level;
			// Recipes above the user's level are left out entirely. The rest are always listed,
			// and only greyed when skill is short.
			if (level < recipe.RequiredLevel) continue;

			// For example, a recipe needing skill 3 when the calculator gives 2 for its skill type
			// is shown greyed.
			bool isSkillFul = recipe.RequiredSkillLevel <= calc[recipe.SkillType];
			var content = Util.InstantiateTo<ExplorationContent>(obtainItemGrid.gameObject, itemContentPrefab);
			content.Initialize(recipe, isSkillFul);
		}

		obtainItemGrid.repositionNow = true;
		scrollView.ResetPosition();
	}

	private void SetExploringWindowTitle()
	{
		string title = string.Empty;
		// Categories other than sea, mine and mountain leave the title empty.
		switch (facility.MstFacility.Category)
		{
			case FacilityCategory.Sea:
				title = Localization.Get("ExplorationWindow.SeaTitle");
				break;
			case FacilityCategory.Mine:
				title = Localization.Get("ExplorationWindow.MineTitle");
				break;
			case FacilityCategory.Mountain:
				title = Localization.Get("ExplorationWindow.MountainTitle");
				break;
		}
		descriptionLabel.text = title;
	}

	/// <summary>
	/// Passes on the crystal cost and apply callback from the remaining-time view, then closes this
	/// window.
	/// </summary>
	private void OnChopTime(int needCrystal,Action<int,Vector3>applyMethod)
	{
		if (onShortenButtonOk != null)
		{
			onShortenButtonOk(needCrystal, applyMethod);
		}
		Close();
	}

	private void OnQuestOk(ConfirmWindow confirm)
	{
		// Shortage case: the dialog lists the full required amount, e.g. 3 needed with 1 held.
		// Choosing crystals consumes all held units (here the 1) and passes the dialog's crystal
		// amount and the apply callback to onShortageDialogOk. onQuestOk is not raised on this
		// path.
		if (toolItemModel.amount < requiredToolAmount)
		{
			SingletonBehaviour<SoundManager>.Instance.PlaySound("se_common_decide");
			var list = new Dictionary<ItemModel, int>();
			list.Add(toolItemModel, requiredToolAmount);
			var shortageDialog = ShortageItemDialog.Generate(
				Localization.Format("ExplorationWindow.ShortageItemDialog.Message", toolItemModel.Mst.Name),
				Localization.Get("ExplorationWindow.ShortageItemDialog.OK"),
				Localization.Get("ExplorationWindow.ShortageItemDialog.Cancel"),
				list, string.Empty);

			shortageDialog.onUseCrystal = applyMethod =>
			{
				Game.User.Items.UseItem(toolItemModel.mstItemId, toolItemModel.amount);

				if (onShortageDialogOk != null)
				{
					onShortageDialogOk(shortageDialog.NeedCrystalAmount, applyMethod);
				}
			};
			shortageDialog.onCancel = onCancel;
		}
		else
		{
			switch (facility.MstFacility.Category)
			{
				case FacilityCategory.Mine:
					SingletonBehaviour<SoundManager>.Instance.PlaySound("se_etc_mine");
					break;
				case FacilityCategory.Sea:
					SingletonBehaviour<SoundManager>.Instance.PlaySound("se_etc_see");
					break;
				case FacilityCategory.Mountain:
					SingletonBehaviour<SoundManager>.Instance.PlaySound("se_etc_mount");
					break;
				default:
					SingletonBehaviour<SoundManager>.Instance.PlaySound("se_common_decide");
					break;
			}

			// With enough stock, exactly requiredToolAmount units are consumed before onQuestOk
			// runs.
			Game.User.Items.UseItem(toolItemModel.mstItemId, requiredToolAmount);

			if (onQuestOk != null)
			{
				onQuestOk();
			}
		}
	}
}
