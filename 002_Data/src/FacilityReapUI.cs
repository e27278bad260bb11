/*
 * Popup that shows how full a storage facility is (silo, barn or costume cabin), chosen by an
 * ItemStoreType, and closes itself after showDuration seconds. Open caches the user's inventories
 * on first use and fills the labels and bar through the Select helpers. PlusItems later animates
 * the count upward. currentUIType remembers the open type, so reopening with the same type while
 * the popup is open keeps the running count; Close resets it to Hidden.
 */
using UnityEngine;
using Model;

public class FacilityReapUI : BaseUI {
	#region UI Objects
	[SerializeField]
	private UIPanel uiMainPanel;
	[SerializeField]
	private UILabel facilityNameLabel;
	[SerializeField]
	private UILabel capacityMaxNumLabel;
	[SerializeField]
	private UILabel capacityNumLabel;

	[SerializeField]
	private SliderAnimation capacityBar;

	[SerializeField]
	private Transform productionIcon;
	[SerializeField]
	private UISprite sprite;

	[SerializeField]
	private GameObject apparelForeground;
	[SerializeField]
	private GameObject facilityUI;
	#endregion

	#region Data
	#region Inventory
	private UserModel user;
	private ItemCollection inventory;
	private CostumeItemCollection costumeInventory;
	private UISlider slider;
	private LabelCounterAnimation labelCounter;
	#endregion

	#region Capacity
	private int capacityMaxNum;
	private int capacityNum;
	#endregion

	#region Time
	/// <summary>
	/// Seconds left before Update closes the popup; each Open resets it to showDuration, which
	/// restarts the countdown.
	/// </summary>
	private float showCounter;
	#endregion

	#region Flag
	/// <summary>
	/// Hidden means no popup is showing, so the next Open always reloads the count from the
	/// inventory.
	/// </summary>
	private ItemStoreType currentUIType = ItemStoreType.Hidden;
	#endregion

	#region Adjustment Value
	private float showDuration = 2.0f;
	#endregion
	#endregion

	#region Accessor property
	public UIPanel UIMainPanel {
		get {
			return uiMainPanel;
		}
	}

	public Transform ProductionIcon {
		get {
			return productionIcon;
		}
	}
	#endregion

	#region Basic
	public void Open(Model.ItemStoreType itemType) {
		base.Open();
		showCounter = showDuration;

		if (user == null || inventory == null || costumeInventory == null) FirstInitialize();
		SetInitialization(itemType);
		// Set after SetInitialization so that SetCapacityNum still compares against the previous
		// type.
		currentUIType = itemType;
	}

	public override void Close(bool animation) {
		currentUIType = ItemStoreType.Hidden;
		uiMainPanel.depth = 0;
		if (capacityBar.gameObject.activeInHierarchy) capacityBar.StopAnimation();
		base.Close(animation);
	}

	private void Update() {
		if (showCounter > 0.0f) {
			showCounter -= Time.deltaTime;
			// The counter stays negative afterwards, so Close runs only once. At 2.0 seconds and
			// 60 frames per second, this happens after about 120 frames.
			if (showCounter < 0.0f) Close(false);
		}
	}

	private void FirstInitialize() {
		user = IngameController.Instance.User;
		inventory = Game.User.Items;
		costumeInventory = Game.User.Costumes;
	}
	#endregion

	#region Inventory
	#region Set
	public void SetInitialization(Model.ItemStoreType itemType) {
		// The apparel workshop shows only its foreground. capacityMaxNum and capacityNum keep
		// their earlier values, which still feed the labels and bar below.
		if (itemType == ItemStoreType.InApparelWorkshop) {
			sprite.gameObject.SetActive(false);
			facilityUI.SetActive(false);
			apparelForeground.SetActive(true);
		} else {
			sprite.gameObject.SetActive(true);
			facilityUI.SetActive(true);
			apparelForeground.SetActive(false);

			sprite.spriteName = SelectIcon(itemType);
			SetCapacityMaxNum(SelectCapacity(itemType));
			SetCapacityNum(SelectInventoryCount(itemType), itemType);
			facilityNameLabel.text = SelectInventoryName(itemType);
		}

		capacityMaxNumLabel.text = capacityMaxNum.ToString();
		capacityNumLabel.text = capacityNum.ToString();
		// Float division gives the bar fraction, for example 30 of 50 fills it to 0.6.
		float fillValue = (float)capacityNum / (float)capacityMaxNum;
		capacityBar.SetValue(fillValue);
	}

	/// <summary>
	/// All four Select helpers share one mapping: silo, costume cabin, apparel workshop (empty or
	/// zero), and every other type falls back to the barn.
	/// </summary>
	private string SelectIcon(Model.ItemStoreType itemType) {
		if (itemType == ItemStoreType.InSilo) {
			return "SiloIcon";
		} else if (itemType == ItemStoreType.InCostumeCabin) {
			return "ApparelIcon";
		} else if (itemType == ItemStoreType.InApparelWorkshop) {
			return string.Empty;
		}
		return "BarnIcon";
	}

	private int SelectCapacity(Model.ItemStoreType itemType) {
		FacilityCollection f = Game.User.Facilities;
		if (itemType == ItemStoreType.InSilo) {
			return f.Silo.Capacity;
		} else if (itemType == ItemStoreType.InCostumeCabin) {
			return f.CostumeCabin.Capacity;
		} else if (itemType == ItemStoreType.InApparelWorkshop) {
			return 0;
		}

		return f.Barn.Capacity;
	}

	/// <summary>
	/// Silo and barn counts come from the item collection, and the costume cabin uses the costume
	/// total.
	/// </summary>
	private int SelectInventoryCount(Model.ItemStoreType itemType) {
		if (itemType == ItemStoreType.InSilo) {
			return inventory.SiloCount();
		} else if (itemType == ItemStoreType.InCostumeCabin) {
			return costumeInventory.TotalAmount;
		} else if (itemType == ItemStoreType.InApparelWorkshop) {
			return 0;
		}

		return inventory.BarnCount();
	}

	private string SelectInventoryName(Model.ItemStoreType itemType) {
		FacilityCollection f = Game.User.Facilities;
		if (itemType == ItemStoreType.InSilo) {
			return f.Silo.MstFacility.Name;
		} else if (itemType == ItemStoreType.InCostumeCabin) {
			return f.CostumeCabin.MstFacility.Name;
		} else if (itemType == ItemStoreType.InApparelWorkshop) {
			return string.Empty;
		}

		return f.Barn.MstFacility.Name;
	}
	#endregion

	#region Plus
	#region Processing
	private void SetUpdateProcess() {
		// The counter component is looked up once and cached.
		if (labelCounter == null) labelCounter = capacityNumLabel.GetComponent<LabelCounterAnimation>();
		labelCounter.StartCounterAnimation(capacityNum);
		float fillValue = (float)capacityNum / (float)capacityMaxNum;
		// The bar only moves while it is active. For example, adding 5 to 30 of 50 slides it from
		// 0.6 to 0.7.
		if (capacityBar.gameObject.activeInHierarchy) capacityBar.MoveToTarget(fillValue);
	}
	#endregion

	/// <summary>
	/// Changes only the displayed count, without reading the inventory again; a negative argument
	/// lowers it.
	/// </summary>
	public void PlusItems(int setPlusItemNum) {
		capacityNum += setPlusItemNum;
		SetUpdateProcess();
	}
	#endregion

	private void SetCapacityMaxNum(int itemLimit) {
		capacityMaxNum = itemLimit;
	}

	/// <summary>
	/// Keeps counts added by PlusItems when Open is repeated for the same type.
	/// </summary>
	private void SetCapacityNum (int itemCount, Model.ItemStoreType storeType) {
		if (currentUIType != storeType) {
			capacityNum = itemCount;
		}
	}
	#endregion
}
