/*
 * Popup that shows up to ten costume colour choices beside an on-screen target and keeps following
 * it. Every frame it flips between a top and a bottom layout depending on which half of the screen
 * the target is in. It takes its x from one transform and its y from another, and adds an offset.
 * If the popup drifts more than 20 units from where it was first placed, it notifies OnPickerMoved
 * or closes itself. Tapping an item highlights it, updates the title and raises OnColorSelected. A
 * mannequin preview panel can be opened as a child and is closed when the picker disappears.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;

public class CostumeColorPicker : BaseUI
{
	[SerializeField]
    private UILabel nameLabel;

    [SerializeField]
    private Prefab pickerItemPrefab;

    [SerializeField]
    private UIGrid grid;

    [SerializeField]
    private Transform topPosition;

    [SerializeField]
    private Transform bottomPosition;

    private List<CostumeColorPickerItem> items = new List<CostumeColorPickerItem>();

    /// <summary>
    /// The horizontal and vertical follow targets. The Component-only overloads pass the same
    /// transform for both.
    /// </summary>
    private Transform targetX;
    private Transform targetY;
    private Pivot pivot;
    /// <summary>
    /// Local position recorded in Start after the first placement, used as the reference for the
    /// drift check in Update.
    /// </summary>
    private Vector3 startPosition;

    /// <summary>
    /// The x part is always added; the y part is added in the Top layout and subtracted in the
    /// Bottom one.
    /// </summary>
    public Vector2 offset = new Vector2(0, 0);

    public Action<Model.MstCostume, Model.MstCostumeColor> OnColorSelected;
    public Action<CostumeColorPicker> OnPickerMoved;

    public class PickerCostume
    {
        public CostumeItemTuple itemTuple;
        /// <summary>
        /// When set, the item shows an "owned/required" label instead of the plain amount; null
        /// keeps the plain amount.
        /// </summary>
        public int? requireAmount;

        public PickerCostume(CostumeItemTuple itemTuple)
        {
            this.itemTuple = itemTuple;
            this.requireAmount = null;
        }

        public PickerCostume(CostumeItemTuple itemTuple, int requireAmount)
        {
            this.itemTuple = itemTuple;
            this.requireAmount = requireAmount;
        }

        public Model.MstCostume Costume
        {
            get { return itemTuple.Costume; }
        }

        public Model.MstCostumeColor Color
        {
            get { return itemTuple.Color; }
        }

        public int Amount
        {
            get { return itemTuple.Amount; }
        }
    }

    private enum Pivot
    {
        Top,
        Bottom
    }

    public int Count
    {
        get { return items.Count; }
    }

    /// <summary>
    /// Linear scan over the created items that returns the first index whose tuple matches, or -1
    /// if none does.
    /// </summary>
    public int IndexOf(Func<CostumeItemTuple, bool> pred)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (pred(items[i].ItemTuple))
            {
                return i;
            }
        }
        return -1;
    }
    public void SelectAt(int index)
    {
        // Out-of-range indices are ignored. Valid ones go through OnTap, so empty items under
        // invalidateEmpty are still refused.
        if (index < 0) { return; }
        if (index >= this.Count) { return; }

        this.items[index].OnTap();
    }

    public void ResetSelectColor()
    {
        foreach (var item in items)
        {
            item.Selection = false;
        }
    }

    public void Initialize(CostumeItemModel costumeItem, UIPanel viewPanel, Component viewItem, Option option = null)
    {
        Initialize(costumeItem, viewPanel.transform, viewItem.transform, option);
    }

    public void Initialize(CostumeItemModel costumeItem, Component viewItem, Option option = null)
    {
        Initialize(costumeItem, viewItem.transform, viewItem.transform, option);
    }

    public void Initialize(List<PickerCostume> pickerCostumes, UIPanel viewPanel, Component viewItem, Option option = null)
    {
        Initialize(pickerCostumes, viewPanel.transform, viewItem.transform, option);
    }

    public void Initialize(List<PickerCostume> pickerCostumes, Component viewItem, Option option = null)
    {
        Initialize(pickerCostumes, viewItem.transform, viewItem.transform, option);
    }

    private void Initialize(CostumeItemModel costumeItem, Transform targetX, Transform targetY, Option option)
    {
        // Wraps every tuple without a required amount, then shares the list-based setup.
        var pickCostumes = costumeItem
            .ItemTuples.Select((t) => new PickerCostume(t)).ToList();

        Initialize(pickCostumes, targetX, targetY, option);
    }

    private void Initialize(List<PickerCostume> pickerCostumes, Transform targetX, Transform targetY, Option option)
    {
        // With no option given, items are selectable.
        option = option ?? Option.Selectable(false);
        this.targetX = targetX;
        this.targetY = targetY;

        // Only the first ten entries get items; a list of 14 builds 10.
        var count = Mathf.Min(pickerCostumes.Count, 10);
        for (int i = 0; i < count; i++)
        {
            var pickerCostume = pickerCostumes[i];
            var item = pickerItemPrefab.InstantiateTo<CostumeColorPickerItem>(grid.transform);
            InitializeViewItem(item, pickerCostume, option.invalidateEmpty);
            items.Add(item);
        }

        // Expects at least one entry, because the title starts with the first costume's name.
        var costume = pickerCostumes[0];
        SetTitleLabel(costume.Costume.Name);

        // Selectable pickers start with no highlight. Non-selectable ones go through
        // SetEnableTaped(false), which hides the highlight and turns off each item's collider.
        if (option.selectable)
        {
            ResetSelectColor();
        }
        else
        {
            foreach (var item in items)
            {
                item.SetEnableTaped(false);
            }
        }

        // Sets a starting layout; SwitchPivot in Start and Update then picks the one that matches
        // the target.
        ChangePivot(Pivot.Top);
    }

    private void InitializeViewItem(CostumeColorPickerItem item, PickerCostume pickerCostume, bool invalidateEmpty)
    {
        // Prefixes the object name with the colour id as four digits; id 7 turns "Item" into
        // "0007_Item".
        item.gameObject.name = string.Format("{0:0000}_{1}", pickerCostume.Color.Id, item.gameObject.name);
        item.Initialize(pickerCostume.Costume, pickerCostume.Color, pickerCostume.Amount, invalidateEmpty);


        if (pickerCostume.requireAmount != null)
        {
            item.SetRequireAmountLabel(pickerCostume.requireAmount.Value);
        }

        // Every item reports taps to this picker, which handles highlighting and forwards the
        // choice.
        item.onClick = OnSelect;
    }

    private void OnSelect(CostumeColorPickerItem pickerItem)
    {
        SetTitleLabel(pickerItem.ItemTuple.Costume.Name);
        SetColor(pickerItem.ItemTuple);
        if (OnColorSelected != null)
        {
            OnColorSelected(pickerItem.ItemTuple.Costume, pickerItem.ItemTuple.Color);
        }
    }

    private void SetTitleLabel(string text)
    {
        if (nameLabel != null)
        {
            nameLabel.text = text;
        }
    }

    private void SetColor(CostumeItemTuple itemTuple)
    {
        foreach (var item in items)
        {
            // Items are matched by their tuple, so exactly the tapped colour stays highlighted.
            item.Selection = itemTuple.Tuple == item.ItemTuple.Tuple;
        }
    }

    protected override void WillAppear()
    {
        // NGUI's next unused depth is taken before the base setup, so this popup's panels sit
        // above the panels already in use.
        BaseDepth = UIPanel.nextUnusedDepth;
        base.WillAppear();
    }

    protected override void WillDisappear()
    {
        // Closes the child preview first, so it does not stay open after the picker goes away.
        CloseMannequinPanel();
        base.WillDisappear();
    }

    private void Start()
    {
        SwitchPivot();
        // The popup is placed before its start position is recorded; otherwise the first Update
        // would measure drift from the prefab position.
        ApplyPosition();
        startPosition = transform.localPosition;
    }

    private void Update()
    {
        SwitchPivot();
        ApplyPosition();

        var distance = Vector3.Distance(transform.localPosition, startPosition);
        // Moving more than 20 local units, for example when the target scrolls, counts as leaving
        // the target. A listener decides what happens; without one the picker closes.
        if (distance > 20.0f)
        {
            if (this.OnPickerMoved != null)
            {
                this.OnPickerMoved(this);
            }
            else
            {
                Close();
            }
        }
    }

    private void SwitchPivot()
    {
        if (targetY == null) { return; }

        // Screen y grows upward. On a 1080-pixel screen a target at y 300 is below 540 and gets
        // the Top layout, and one at y 700 gets Bottom.
        if (UIManager.WorldToScreenPoint(targetY.position).y < Screen.height * 0.5f)
        {
            ChangePivot(Pivot.Top);
        }
        else
        {
            ChangePivot(Pivot.Bottom);
        }
    }

    private void ApplyPosition()
    {
        if (targetX == null || targetY == null) { return; }

        // Combines the x of targetX with the y of targetY in world space, then converts the result
        // into the parent's local space before applying the offset.
        var position = new Vector3(targetX.position.x, targetY.position.y, 0);
        position = transform.parent.InverseTransformPoint(position);

        switch (pivot)
        {
            case Pivot.Top:
                position.y += offset.y;
                break;
            case Pivot.Bottom:
                position.y -= offset.y;
                break;
        }

        position.x += offset.x;

        transform.localPosition = position;
    }

    private void ChangePivot(Pivot p)
    {
        pivot = p;
        switch (pivot)
        {
            case Pivot.Top:
                // Switching the layout only moves mainPanel to the matching anchor; the popup's
                // own position is set in ApplyPosition.
                mainPanel.transform.localPosition = topPosition.localPosition;
                break;
            case Pivot.Bottom:
                mainPanel.transform.localPosition = bottomPosition.localPosition;
                break;
        }
    }

    [SerializeField]
    private GameObject mannequinPanelRightPos;
    [SerializeField]
    private GameObject mannequinPanelLeftPos;
    private MannequinPanel mannequinPanel;

    public void OpenMannequinPanel(Model.MstCostume mstCostume, Model.MstCostumeColor mstCostumeColor)
    {
        // The first call creates the panel and picks a side. Later calls keep that panel and only
        // reload its avatar.
        if (mannequinPanel == null)
        {
            mannequinPanel = SingletonBehaviour<UIManager>.Instance.GenerateUI<MannequinPanel>();
            AddChild(mannequinPanel, true);
            mannequinPanel.Initialize(mstCostume, mstCostumeColor);
            mannequinPanel.Open();
            // If the picker is in the left half of the screen, the preview goes to the right
            // anchor; otherwise it goes to the left one.
            if (UIManager.WorldToScreenPoint(transform.localPosition).x <= Screen.width / 2)
            {
                mannequinPanel.transform.localPosition = mannequinPanelRightPos.transform.localPosition;
            }
            else
            {
                mannequinPanel.transform.localPosition = mannequinPanelLeftPos.transform.localPosition;
            }
        }
        else
        {
            mannequinPanel.LoadAvatar(mstCostume, mstCostumeColor);
        }
    }

    public void CloseMannequinPanel()
    {
        if (mannequinPanel != null)
        {
            mannequinPanel.Close();
        }
    }

    public class Option
    {
        /// <summary>
        /// When true, items with an amount of 0 or less are greyed out and ignore taps.
        /// </summary>
        public bool invalidateEmpty;
        public bool selectable;

        public Option(bool invalidateEmpty, bool selectable)
        {
            this.invalidateEmpty = invalidateEmpty;
            this.selectable = selectable;
        }

        public static Option Selectable(bool invalidateEmpty = false)
        {
            return new Option(invalidateEmpty, true);
        }

        public static Option NonSelectable(bool invalidateEmpty = false)
        {
            return new Option(invalidateEmpty, false);
        }
    }
}
