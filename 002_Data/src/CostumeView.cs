/*
 * Shows the player's available costumes, filtered by the gender toggle, in a recycled multi-column
 * scroll list, and lets the player start a change of clothes for an avatar. WillAppear caches the
 * grid size and gender, then calls UpdateView, which clears the selection and rebuilds the list.
 * Tapping an item selects it and opens a color picker, while holding an item shows a detail view
 * until release. viewItems tracks the instantiated items, so selection and cursors stay among
 * them.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;

public class CostumeView : InventoryBase
{
    [SerializeField]
    Prefab inventoryItemPrefab;

    [SerializeField]
    UIToggle maleToggle;

    [SerializeField]
    UIGrid grid;

    [SerializeField]
    UIMultiColumnRollScrollView scrollView;

    [SerializeField]
    GameObject emptyLabel;

    [SerializeField]
    ApparelPressDetector[] pressDetectors;

    CostumeItemCollection allCostumeItems;
    List<CostumeItemModel> costumeItems;

    /// <summary>
    /// Cell size of the grid, read once in WillAppear and passed to every item.
    /// </summary>
    Vector2 gridSize;
    AvatarModel.Gender currentGender;

    List<ShoppingItem>
        viewItems = new List<ShoppingItem>();

    ShoppingItem currentSelectItem;
    CostumeDetailView detailView;
    CostumeColorPicker picker;

    /// <summary>
    /// The costume cabin supplies the capacity shown in the navigation bar.
    /// </summary>
    protected override FacilityModel Facility
    {
        get { return Game.User.Facilities.CostumeCabin; }
    }

    protected override void WillAppear()
    {
        base.WillAppear();
        allCostumeItems = Game.User.Costumes;
        gridSize = new Vector2(
               grid.cellWidth,
               grid.cellHeight);
        // Male when the toggle is on, female otherwise.
        currentGender =
               maleToggle.value
               ? AvatarModel.Gender.Male
               : AvatarModel.Gender.Female;
        NavigationBar.SetValue(
               allCostumeItems.TotalAmount,
               Facility.Capacity);
        NavigationBar.SetTitle(
               Facility.MstFacility.Name + "：");
        foreach (var pressDetector in pressDetectors)
        {
            pressDetector.onPressed = OnPressOther;
        }

        UpdateView();
    }

    /// <summary>
    /// Closes any detail view and picker this view opened when it is destroyed.
    /// </summary>
    void OnDestroy()
    {
        CloseDetailView();
        ClosePicker();
    }

    protected override void UpdateView()
    {
        NavigationBar.SetTarget(allCostumeItems.TotalAmount, Facility.Capacity);
        NavigationBar.UpdateView();

        // Clearing the selection also closes any open picker before the list is rebuilt.
        SetCurrentItem(null);
        InitializeCostumeContents();
    }

    public void OnChangeClothesButton()
    {
        var avatarCollection = SingletonBehaviour<AvatarManager>.Instance.Collection;
        var avatars = avatarCollection.CollectForChangeCostume();
        var windowTitle = Localization.Get("ChangeClothes.AvatarSelect.Title");

        AvatarSelectWindow avatarSelectWindow = SingletonBehaviour<UIManager>.Instance.
                       PresentUI<AvatarSelectWindow>();
        avatarSelectWindow.ReceiveSettingsWithoutEvent(
            windowTitle,
            DisplayNumType.None, avatars,
            null, 1);
        avatarSelectWindow.SetAnimationDictinary(avatars.ToDictionary(a => a, a => SelectAvatarAnimation(a)));

        // Only the first chosen avatar is used. A voyaging avatar cannot change clothes and gets a
        // refusal dialog with a hate animation and sound. Any other avatar opens a
        // ChangeClothesView pushed onto this window's navigation.
        avatarSelectWindow.onDecide = (models) =>
        {
            var avatarModel = models[0];

            if (avatarModel.IsVoyaging)
            {
                var cannotChangeClothesMessage = Localization.Get("ChangeClothes.AvatarVoyaging");

                AvatarConfirmWindow
                    .GenerateOK(
                    cannotChangeClothesMessage,
                    avatarModel,
                    AnimationRequest.Avatar.Hate());

                SingletonBehaviour<SoundManager>.Instance.PlaySound("se_common_hate");
            }
            else
            {
                var changeClothesView = SingletonBehaviour<UIManager>.Instance.
                   GenerateUI<ChangeClothesView>();
                changeClothesView.Initialize(avatarModel);

                navigation.BaseUI.AddChild(changeClothesView);
                navigation.PushUI(changeClothesView);
            }
        };
    }

    AnimationRequest SelectAvatarAnimation(AvatarModel avatar)
    {
        // Voyaging avatars idle in the "Voyage" state; the others get an empty state name.
        var stateName = avatar.IsVoyaging ? "Voyage" : string.Empty;
        return AnimationRequest.Avatar.Idle(stateName);
    }

    public void OnGenderToggreChange()
    {
        var newGender =
               maleToggle.value
               ? AvatarModel.Gender.Male
               : AvatarModel.Gender.Female;

        // Ignored when the toggle reports the gender already shown, so the list is not rebuilt.
        if (newGender == currentGender)
        {
            return;
        }
        currentGender = newGender;
        SetCurrentItem(null);
        InitializeCostumeContents();
    }

    void InitializeCostumeContents()
    {
        Util.DeleteAllChildren(grid.transform);
        viewItems.Clear();

        // Only available costumes of the current gender are listed, and slot binding indexes into
        // this filtered list.
        costumeItems =
               allCostumeItems.Avilable.FindAll(
                      (c) => c.MstCostume.Gender == currentGender);

        var factory = new GameObject();

        var itemSources = scrollView.
               Initialize(
               costumeItems.Count,
               factory,
               20);

        Object.Destroy(factory);

        // Items are instantiated only up to the smaller of the costume count and the slot count;
        // later scrolling rebinds slots through onUpdateItem.
        for (var index = 0;
               index < Mathf.Min(costumeItems.Count, itemSources.Count);
               index++)
        {
            var costume = costumeItems[index];

            var item =
                   inventoryItemPrefab
                   .InstantiateTo<ShoppingItem>(
                          itemSources[index].transform);

            InitializeViewItem(
                   item,
                   costume,
                   gridSize);

            viewItems.Add(item);
        }

        grid.repositionNow = true;

        scrollView.ResetPosition();
        scrollView.onUpdateItem =
               InitForItemAtIndex;

        // The empty label appears when the filtered list has no costumes.
        emptyLabel.SetActive(costumeItems.Count <= 0);
    }
    void InitializeViewItem(
           ShoppingItem item,
           CostumeItemModel costume,
           Vector2 gridSize)
    {
        // Names the item by costume id; for example, id 42 puts "0042_" before the old name.
        item.gameObject.name =
                string.Format("{0:0000}_{1}",
                    costume.MstCostume.Id,
                    item.gameObject.name);

        item.Initialize(costume, gridSize);
        item.OnTap = OnTapItem;
        item.OnLongPress = OnLongPressItem;
    }

    /// <summary>
    /// Slot i shows costume index + i, or is hidden when that index is past the end or the slot
    /// holds no item.
    /// </summary>
    void InitForItemAtIndex(int index,
           List<Transform> transforms)
    {
        for (var i = 0; i < transforms.Count; i++)
        {
            var costumeIndex = index + i;

            var items =
                transforms[i].GetComponentsInChildren<
                ShoppingItem>(true);

            if (costumeIndex < costumeItems.Count && items.Length > 0)
            {
                transforms[i].gameObject.SetActive(true);
                InitializeViewItem(items[0], costumeItems[costumeIndex],
                    gridSize);
            }
            else
            {
                transforms[i].gameObject.
                         SetActive(false);
            }
        }
    }

    /// <summary>
    /// Tapping the selected item again deselects it.
    /// </summary>
    void OnTapItem(ShoppingItem item)
    {
        SetCurrentItem(
               item == currentSelectItem ? null : item);
    }
    void OnLongPressItem(ShoppingItem item,
           bool isDown)
    {

        // Holding clears the selection and opens the detail view; releasing closes it.
        if (isDown)
        {
            SetCurrentItem(null);
            OpenDetailView(item);
        }
        else
        {
            CloseDetailView();
        }
    }

    public void OnPressOther(ApparelPressDetector detector, bool isPressed)
    {
        SetCurrentItem(null);
    }

    void SetCurrentItem(ShoppingItem item)
    {
        // A null item, or one not in viewItems, clears the selection.
        if (item != null && viewItems.Contains(item))
        {
            currentSelectItem = item;
        }
        else
        {
            currentSelectItem = null;
        }

        UpdateSelection(currentSelectItem);
    }

    void UpdateSelection(ShoppingItem selectItem)
    {
        // The old picker closes before the cursors move and a new picker is opened.
        ClosePicker();

        foreach (var item in viewItems)
        {
            item.SetActiveSelectCursor(selectItem == item);
        }

        if (selectItem != null)
        {
            OpenPicker(
                   selectItem.CostumeItem,
                   scrollView.panel,
                   selectItem,
                   (p) =>
                   {
                       // When the picker reports that it moved, the selection is dropped.
                       SetCurrentItem(null);
                   });
        }
    }

    void OpenDetailView(ShoppingItem item)
    {
        if (detailView != null)
        {
            return;
        }

        detailView =
               SingletonBehaviour<UIManager>.Instance
                               .GenerateUI<CostumeDetailView>(
                                      "CostumeDetailView");

        AddChild(detailView);
        detailView.BaseDepth += 2;

        var mstCostume = item.CostumeItem.MstCostume;
        detailView.Initialize(
                mstCostume,
                item.transform,
                CostumeDetailView.ShowType.Description);

        // Items whose screen y is below half the screen height get offset 166, and the others get
        // -164.
        if (UIManager.WorldToScreenPoint(item.transform.position).y
               < Screen.height / 2)
        {
            detailView.offset = new Vector2(0,
                   166);
        }
        else
        {
            detailView.offset = new Vector2(0,
                   -164);
        }

        detailView.Open();
    }

    void CloseDetailView()
    {
        if (detailView != null)
        {
            detailView.Close();
        }
    }

    void OpenPicker(CostumeItemModel costumeItem,
           UIPanel viewPanel,
           UnityEngine.Component viewItem,
           System.Action<CostumeColorPicker> onPickerMoved)
    {
        // Non-selectable option, and no color selection handler is set here.
        var option = CostumeColorPicker.Option.NonSelectable(true);
        picker =
               SingletonBehaviour<UIManager>.Instance
                          .GenerateUI<CostumeColorPicker>(
                                 "CostumeColorPicker");
        picker.Initialize(
               costumeItem,
               viewPanel,
               viewItem,
               option);
        picker.offset = new Vector2(0, 60f);
        picker.OnPickerMoved = onPickerMoved;
        picker.Open();
    }

    void ClosePicker()
    {
        if (picker != null)
        {
            picker.Close();
        }
    }
}
