/*
 * Popup that shows the won costume. Start plays the win sound and raises the panel depth to the
 * next unused value; Initialize builds the costume icon at costumeIconPosition with the amount
 * hidden and the gender icon shown. A click closes the popup only when it is not animating.
 */
using UnityEngine;

public class SlotMachineResultView : BaseUI
{
	[SerializeField]
	private GameObject costumeIconPosition;

	[SerializeField]
	private Prefab costumeItemIconPrefab;

	public void Start()
	{
		SingletonBehaviour<SoundManager>.Instance.PlaySoundImmediate("se_etc_roulette_get", 1f, 1f);
		// Places the popup above panels created before it.
		base.BaseDepth = UIPanel.nextUnusedDepth;
	}

	public void Initialize(EvtSlotMachinePrize evtPrize)
	{
		Model.MstCostume item = Model.MstCostume.FindByPatternID(evtPrize.mstCostumePatternId);
		CostumeItemModel costumeItemModel = new CostumeItemModel(item);
		InventoryCostumeItem inventoryCostumeItem = InstantiateIcon();
		inventoryCostumeItem.Initialize(costumeItemModel);
		inventoryCostumeItem.EnabledAmountLabel = false;
		inventoryCostumeItem.EnabledGenderIcon = true;
		inventoryCostumeItem.GenderIconDepth = 449;
	}

	public void OnClick()
	{
		// Clicks during the open or close animation are ignored.
		if (!base.IsAnimating)
		{
			SingletonBehaviour<SoundManager>.Instance.PlaySound("se_common_decide2");
			Close();
		}
	}

	private InventoryCostumeItem InstantiateIcon()
	{
		return Util.InstantiateTo<InventoryCostumeItem>(costumeIconPosition, costumeItemIconPrefab);
	}
}
