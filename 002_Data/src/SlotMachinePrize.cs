/*
 * One prize cell on the reel. Initialize stores the event prize, looks up its costume by pattern
 * id, hides the "got" marker, and builds a costume icon under this object with the amount label
 * hidden and the gender icon shown. Model exposes the stored prize, which the pool matches by id.
 */
using UnityEngine;

public class SlotMachinePrize : MonoBehaviour
{
	private EvtSlotMachinePrize prize;

	private InventoryCostumeItem itemIcon;

	[SerializeField]
	private Prefab costumeItemIconPrefab;

	[SerializeField]
	private GameObject getIcon;

	public EvtSlotMachinePrize Model => prize;

	public bool GetIconEnable
	{
		get
		{
			return getIcon.activeSelf;
		}
		set
		{
			getIcon.SetActive(value);
		}
	}

	public void Initialize(EvtSlotMachinePrize prize)
	{
		this.prize = prize;
		global::Model.MstCostume item = global::Model.MstCostume.FindByPatternID(prize.mstCostumePatternId);
		GetIconEnable = false;
		CostumeItemModel costumeItemModel = new CostumeItemModel(item);
		// Each Initialize call instantiates another icon under this object.
		itemIcon = InstantiateIcon();
		itemIcon.Initialize(costumeItemModel);
		itemIcon.EnabledAmountLabel = false;
		itemIcon.EnabledGenderIcon = true;
		itemIcon.GenderIconDepth = 30;
	}

	private InventoryCostumeItem InstantiateIcon()
	{
		return Util.InstantiateTo<InventoryCostumeItem>(base.gameObject, costumeItemIconPrefab);
	}
}
