/*
 * Shows a confirmation window before a costume is donated. Initialize stores the costume, color,
 * amount and free flag, then builds the icon, both amount labels, the gender icon and the
 * reward-type icon. The OK and Cancel buttons only invoke the OnOK and OnCancel delegates that the
 * caller assigns.
 */
using System;
using UnityEngine;

public class CostumeDonationConfirmWindow : WindowUI
{
	[SerializeField]
	private UILabel costumeNameLabel;
	[SerializeField]
	private UILabel donateAmountLabel;
	[SerializeField]
	private UILabel rewardAmountLabel;
	[SerializeField]
	private Prefab costumeItemIconPrefab;
	[SerializeField]
	private GameObject costumeIconArea;
	[SerializeField]
	private GameObject expIcon;
	[SerializeField]
	private GameObject rankIcon;
	[SerializeField]
	private GameObject maleIcon;
	[SerializeField]
	private GameObject femaleIcon;

	private Model.MstCostume mstCostume;
	private Model.MstCostumeColor mstCostumeColor;

	private int donateAmount;
	private bool isFreeCostume;

	public Action OnOK;
	public Action OnCancel;

	public void Initialize(Model.MstCostume mstCostume, Model.MstCostumeColor mstCostumeColor, int donateAmount, bool isFreeCostume)
	{
		this.mstCostume = mstCostume;
		this.mstCostumeColor = mstCostumeColor;
		this.donateAmount = donateAmount;
		this.isFreeCostume = isFreeCostume;

		UpdateView();
	}

	private void UpdateView()
	{
		GenerateCostumeIcon();

		UpdateLabels();

		UpdateGenderIcon();

		UpdateRewardIcon();
	}

	private void GenerateCostumeIcon()
	{
		var costumeItem = new CostumeItemModel(mstCostume);
		var costumeItemIcon = costumeItemIconPrefab.InstantiateTo<InventoryCostumeItem>(costumeIconArea.transform);
		// The icon's own amount and gender displays are turned off, because this window shows the
		// amount in its labels and the gender with maleIcon and femaleIcon.
		costumeItemIcon.Initialize(costumeItem, mstCostumeColor);
		costumeItemIcon.EnabledAmountLabel = false;
		costumeItemIcon.EnabledGenderIcon = false;
	}

	private void UpdateLabels()
	{
		costumeNameLabel.text = mstCostume.Name;
		donateAmountLabel.text = donateAmount.ToString();
		// The reward label shows the same number as the donated amount.
		rewardAmountLabel.text = donateAmount.ToString();
	}

	private void UpdateGenderIcon()
	{
		// A gender other than Male or Female leaves both icons hidden.
		maleIcon.SetActive(mstCostume.Gender == AvatarModel.Gender.Male);
		femaleIcon.SetActive(mstCostume.Gender == AvatarModel.Gender.Female);
	}

	private void UpdateRewardIcon()
	{
		// Exactly one reward icon is shown: exp for a free costume, rank otherwise.
		expIcon.SetActive(isFreeCostume);
		rankIcon.SetActive(!isFreeCostume);
	}

	public void OnOKButton()
	{
		// When no handler is assigned, the button does nothing.
		if (OnOK != null)
		{
			OnOK();
		}
	}

	public void OnCancelButton()
	{
		if (OnCancel != null)
		{
			OnCancel();
		}
	}
}
