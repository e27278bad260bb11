/*
 * Shows a scrollable lineup of the slot machine's prize patterns and marks the ones already won.
 * Tapping an item opens a costume color picker, and a long press opens a recipe detail panel
 * beside the item; pressing up, dragging, or pressing elsewhere closes them. PatternLineupWindow
 * creates one PatternLineupView as its root UI on its first Initialize and forwards presses from
 * its own detectors to the view while that view is on top of its navigation. The view holds at
 * most one picker and one detail panel at a time, plus the list item and color currently selected.
 */
using System.Collections.Generic;
using UnityEngine;

public class PatternLineupView : BaseUI
{
	private const float ColorPickerPosX = 0f;

	private const float ColorPickerPosY = 60f;

	[SerializeField]
	private Prefab itemPrefab;

	[SerializeField]
	private Prefab detailUIPrefab;

	[SerializeField]
	private UIGrid grid;

	[SerializeField]
	private UIMultiColumnRollScrollView scrollView;

	[SerializeField]
	private UISprite areaBackground;

	[SerializeField]
	private ApparelPressDetector[] pressDetectors;

	[SerializeField]
	private GameObject detailUIRoot;

	/// <summary>
	/// Prizes whose pattern id resolves to an MstItem; position i in this list is the prize shown
	/// in scroll row i.
	/// </summary>
	private List<EvtSlotMachinePrize> avilablePrizes;

	private CostumeColorPicker colorPicker;

	private SlotMachineModel model;

	private PatternLineupListItem currentListItem;

	/// <summary>
	/// Color last chosen in the picker; choosing it again toggles it off, and closing the picker
	/// resets it to null.
	/// </summary>
	private Model.MstCostumeColor currentCostumeColor;

	/// <summary>
	/// The single detail panel under detailUIRoot; null means none exists and the next long press
	/// creates one.
	/// </summary>
	private ProduceDetailUI detailUI;

	public void Initialize(SlotMachineModel model)
	{
		this.model = model;
		// The detectors are bound before the event check, so presses still close the picker even
		// when no slot machine event exists.
		foreach (ApparelPressDetector apparelPressDetector in pressDetectors)
		{
			apparelPressDetector.onPressed = OnPressOther;
		}
		// Without a slot machine event no rows are generated and avilablePrizes stays null.
		if (Game.Evt.slotMachine != null)
		{
			List<EvtSlotMachinePrize> list = new List<EvtSlotMachinePrize>(Game.Evt.slotMachine.Prizes);
			avilablePrizes = list.FindAll((EvtSlotMachinePrize p) => Model.MstItem.FindById(p.mstCostumePatternId) != null);
			GenerateItems();
		}
	}

	private void GenerateItems()
	{
		// Clears rows left under the grid by an earlier Initialize before the scroll view builds
		// new ones.
		Util.DeleteAllChildren(grid.transform);
		// The empty template only shapes the scroll view's slots and is destroyed right after; the
		// visible content is instantiated from itemPrefab into each returned slot.
		GameObject template = new GameObject();
		List<GameObject> list = scrollView.Initialize(avilablePrizes.Count, template, 12);
		Object.Destroy(template);
		// Fills only as many rows as both lists allow; with 30 prizes and 12 returned slots, the
		// first 12 are filled here and InitForItemAtIndex fills the rest as the view scrolls.
		for (int i = 0; i < Mathf.Min(avilablePrizes.Count, list.Count); i++)
		{
			EvtSlotMachinePrize prize = avilablePrizes[i];
			Model.MstItem item = Model.MstItem.FindById(prize.mstCostumePatternId);
			// A prize counts as owned once its id is no longer in the model's remaining prize ids.
			bool isHaving = !model.RemainPrizeIds.Exists((int p) => p == prize.id);
			PatternLineupListItem listItem = itemPrefab.InstantiateTo<PatternLineupListItem>(list[i].transform);
			InitializeViewItem(listItem, item, isHaving, i);
		}
		grid.repositionNow = true;
		scrollView.ResetPosition();
		// Assigned after ResetPosition, so only later scrolling goes through the callback.
		scrollView.onUpdateItem = InitForItemAtIndex;
	}

	private void InitializeViewItem(PatternLineupListItem listItem, Model.MstItem item, bool isHaving, int index)
	{
		// Prefixes the zero-padded index, so index 7 gives the name "0007_" plus the old name.
		listItem.gameObject.name = $"{index:0000}_{listItem.gameObject.name}";
		listItem.Initialize(item, isHaving);
		listItem.onTap = OnTapItem;
		// Pressing up on or dragging any item closes both the picker and the detail panel.
		listItem.onPressUp = delegate
		{
			CloseColorPicker();
			CloseCostumeDetailView();
		};
		listItem.onDrag = delegate
		{
			CloseColorPicker();
			CloseCostumeDetailView();
		};
		listItem.onLongPress = OnLongPressItem;
	}

	/// <summary>
	/// The scroll view passes the first prize index and its row transforms; row i shows prize index
	/// + i, and rows past the end are hidden. For example, index 24 with 3 rows and 26 prizes shows
	/// prizes 24 and 25 and hides the third row.
	/// </summary>
	private void InitForItemAtIndex(int index, List<Transform> transforms)
	{
		for (int i = 0; i < transforms.Count; i++)
		{
			int prizeIndex = index + i;
			PatternLineupListItem[] listItems = transforms[i].GetComponentsInChildren<PatternLineupListItem>(true);
			if (prizeIndex < avilablePrizes.Count && listItems.Length > 0)
			{
				transforms[i].gameObject.SetActive(value: true);
				EvtSlotMachinePrize prize = avilablePrizes[prizeIndex];
				Model.MstItem item = Model.MstItem.FindById(prize.mstCostumePatternId);
				bool isHaving = !model.RemainPrizeIds.Exists((int p) => p == prize.id);
				InitializeViewItem(listItems[0], item, isHaving, index);
			}
			else
			{
				transforms[i].gameObject.SetActive(value: false);
			}
		}
	}

	public void OnTapItem(PatternLineupListItem listItem)
	{
		// Tapping the item whose picker is open closes it; any other tap closes the current picker
		// first, then opens one for the new item.
		if (currentListItem == listItem && colorPicker != null)
		{
			CloseColorPicker();
		}
		else
		{
			CloseColorPicker();
			OpenColorPicker(listItem);
		}
	}

	private void OpenColorPicker(PatternLineupListItem listItem)
	{
		// A negative item id opens nothing and leaves currentListItem unchanged.
		if (listItem.MstItemId >= 0)
		{
			currentListItem = listItem;
			Model.MstCostume mstCostume = Model.MstCostume.FindByPatternID(listItem.MstItemId);
			CostumeItemCollection costumes = Game.User.Costumes;
			// This local shadows the model field; it is the user's owned costume for the tapped
			// pattern.
			CostumeItemModel model = costumes.FindByMstCostume(mstCostume);
			colorPicker = SingletonBehaviour<UIManager>.Instance.GenerateUI<CostumeColorPicker>();
			colorPicker.Initialize(model, listItem, null);
			colorPicker.offset = new Vector2(0f, 60f);
			colorPicker.OnColorSelected = OnSelectCostumeColor;
			// Clears any selection before opening, so the picker starts with no color chosen.
			colorPicker.ResetSelectColor();
			colorPicker.Open();
		}
	}

	public void CloseColorPicker()
	{
		if (colorPicker != null)
		{
			colorPicker.Close();
		}
		// The selection is cleared even when no picker exists.
		currentCostumeColor = null;
	}

	private void OnLongPressItem(PatternLineupListItem listItem)
	{
		CloseColorPicker();
		OpenCostumeDetailView(listItem);
	}

	private void OnSelectCostumeColor(Model.MstCostume mstCostume, Model.MstCostumeColor mstCostumeColor)
	{
		// Picking the selected color again hides the mannequin and clears the selection; a
		// different color is shown on the mannequin.
		if (currentCostumeColor == mstCostumeColor)
		{
			currentCostumeColor = null;
			colorPicker.CloseMannequinPanel();
			colorPicker.ResetSelectColor();
		}
		else
		{
			currentCostumeColor = mstCostumeColor;
			colorPicker.OpenMannequinPanel(mstCostume, mstCostumeColor);
		}
	}

	private void OpenCostumeDetailView(PatternLineupListItem listItem)
	{
		Model.MstCostume mstCostume = Model.MstCostume.FindByPatternID(listItem.MstItemId);
		MstItemRecipe mstItemRecipe = MstItemRecipe.FindByMstCostumeId(mstCostume.Id);
		// Initialize runs only when the panel is created; while detailUI is non-null, later calls
		// only reparent and move it.
		if (detailUI == null)
		{
			detailUI = detailUIPrefab.InstantiateTo<ProduceDetailUI>(detailUIRoot.transform);
			detailUI.Initialize(mstItemRecipe);
		}
		// If the panel has been moved off the root, it is put back and its transform reset.
		if (detailUI.transform.parent != detailUIRoot.transform)
		{
			detailUI.transform.parent = detailUIRoot.transform;
			Util.Normalize(detailUI.transform);
		}
		// Screen y counts from the bottom, so an item in the lower half gets the panel 180 units
		// above it, and one in the upper half gets it 180 units below, in the item's local space.
		float offsetY = ((!(UIManager.WorldToScreenPoint(listItem.transform.position).y < Screen.height * 0.5f)) ? (-180f) : 180f);
		detailUI.transform.position = listItem.transform.TransformPoint(new Vector3(0f, offsetY));
	}

	private void CloseCostumeDetailView()
	{
		// Destroys everything under the root and drops the reference, so the next long press
		// builds a fresh panel.
		detailUI = null;
		Util.DeleteAllChildren(detailUIRoot.transform);
	}

	/// <summary>
	/// The detector and press state are ignored; any press closes the picker but leaves the detail
	/// panel.
	/// </summary>
	public void OnPressOther(ApparelPressDetector detector, bool isPressed)
	{
		CloseColorPicker();
	}
}
public class PatternLineupWindow : WindowUI
{
	[SerializeField]
	private ApparelPressDetector[] pressDetectors;

	private PatternLineupView patternLineupView;

	public void Initialize(SlotMachineModel model)
	{
		// The view is built only once per window; later calls only rebind this window's detectors.
		if (patternLineupView == null)
		{
			patternLineupView = SingletonBehaviour<UIManager>.Instance.GenerateUI<PatternLineupView>();
			patternLineupView.Initialize(model);
			SetRootUI(patternLineupView);
		}
		foreach (ApparelPressDetector apparelPressDetector in pressDetectors)
		{
			apparelPressDetector.onPressed = OnPressOther;
		}
	}

	public override void Close(bool animation)
	{
		// The picker is a separate UI from UIManager, so it is closed along with the window.
		base.Close(animation);
		if (patternLineupView != null)
		{
			patternLineupView.CloseColorPicker();
		}
	}

	private void OnPressOther(ApparelPressDetector detector, bool isPressed)
	{
		// Presses are forwarded only while the lineup view is the top UI in this window's
		// navigation.
		if (base.localNavigation.TopUI is PatternLineupView)
		{
			(base.localNavigation.TopUI as PatternLineupView).OnPressOther(detector, isPressed);
		}
	}
}
