/*
 * Lets the player pick one of their available costumes and one of its colors, choose how many to
 * donate, confirm, and receive exp or rank points in return. Initialize builds the scrolling list.
 * A tap opens a color picker, a long press opens a detail view, and a drag or a press on a
 * detector cancels the selection. Selection state lives in currentListItem, currentCostumeColor,
 * isSelectingColor, possesionAmount and maxAmount, and UpdateRightContents redraws the capacity
 * gauge and reward area from that state. Donating sends the request, then applies the reward,
 * lowers the owned count and rebuilds the whole view.
 */
using UnityEngine;

public class CostumeDonationView : BaseUI
{
    const float ColorPickerPosY = 60;
    /// <summary>
    /// Detail view offsets: the positive one is used for items whose screen y is below half the
    /// screen height, and the negative one otherwise.
    /// </summary>
    const float CostumeDetailPivotTop = 166;
    const float CostumeDetailPivotBottom = -164;

    [SerializeField]
    TermNavigationBar navigationBar;

    /// <summary>
    /// Uniform x/y scale applied to each instantiated list item; z stays 1.
    /// </summary>
    [SerializeField]
    float itemScale = 0.9f;

    [SerializeField]
    UILabel periodLabel;

    [SerializeField]
    UILabel costumeAmountLabel;

    [SerializeField]
    UILabel possesionAmountLabel;

    [SerializeField]
    UILabel gainRewardTitleLabel;

    [SerializeField]
    UILabel gainRewardAmountLabel;

    [SerializeField]
    UILabel nothingSelectLabel;

    [SerializeField]
    UISprite
        rankIcon;

    [SerializeField]
    UISprite
        expIcon;

    [SerializeField]
    UIGrid grid;

    [SerializeField]
    UIMultiColumnRollScrollView scrollView;

    [SerializeField]
    UISlider slider;

    [SerializeField]
    Prefab listItemPrefab;

    [SerializeField]
    ApparelPressDetector[] pressDetectors;

    /// <summary>
    /// True when the donation reward is exp and false when it is rank points. It is recomputed from
    /// the costume's recipe ingredients on each color selection and is kept between selections.
    /// </summary>
    bool
        isFreeCostume = true;

    CostumeDonationListItem currentListItem;
    CostumeColorPicker colorPicker;

    Model.MstCostumeColor currentCostumeColor;

    CostumeItemCollection costumeItems;

    System.Collections.Generic.List<
        CostumeDonationListItem> listItems;

    /// <summary>
    /// Count the player intends to donate. It stays within 1..maxAmount while a color is selected
    /// and is 0 otherwise.
    /// </summary>
    int possesionAmount;

    /// <summary>
    /// Owned count of the selected color, which is the upper bound for possesionAmount.
    /// </summary>
    int maxAmount;

    /// <summary>
    /// True only while a color is chosen; it gates the reward display and the donate button.
    /// </summary>
    bool isSelectingColor;

    CostumeDetailView detailView;

    public void Initialize()
    {
        // The available-costume collection is cached here and is only refreshed after a successful
        // donation.
        costumeItems = Game.User.Costumes.Avilable;
        SetNavigationBar();
        // Presses on the detector areas cancel the current selection.
        foreach (var pressDetector in pressDetectors)
        {
            pressDetector.onPressed = OnPressOther;
        }
        // The list must exist before UpdateView, which clears and fills it.
        listItems = new
            System.Collections.Generic.List<
            CostumeDonationListItem>();
        UpdateView();
    }

    void SetNavigationBar()
    {
        var evtCostumeDonation = Game.Evt.costumeDonation;
        navigationBar.SetTitle(
            Localization.Get("CostumeDonationView.Title"),
            evtCostumeDonation.startAt,
            evtCostumeDonation.endAt);
    }

    void ResetSelect()
    {
        if (currentListItem != null)
        {
            currentListItem.SetCheckFrame(false);
        }
        currentListItem = null;
        isSelectingColor = false;
        CloseColorPicker();
        possesionAmount = 0;
        maxAmount = 0;
        possesionAmountLabel.text =
            possesionAmount.ToString();

        UpdateRightContents();
    }


    void UpdateView()
    {
        // Selection is cleared first, so the list is rebuilt with no checked item and the right
        // side shows its empty state.
        ResetSelect();
        UpdateLeftContents();
        UpdateRightContents();
    }

    void UpdateLeftContents()
    {
        GenerateListItem();
    }


    void GenerateListItem()
    {
        listItems.Clear();
        Util.DeleteAllChildren(
                grid.transform);
        // A throwaway GameObject is handed to the scroll view and destroyed as soon as Initialize
        // has returned the slot transforms.
        var factory = new GameObject();

        var itemSources = scrollView.
               Initialize(
               costumeItems.Count,
               factory,
               15);

        Object.Destroy(factory);

        // Items are instantiated only up to the smaller of the costume count and the slot count;
        // the scroll view reuses these slots through onUpdateItem while scrolling.
        for (var index = 0;
            index < Mathf.Min(
            costumeItems.Count,
            itemSources.Count);
            index++)
        {
            var listItem =
                listItemPrefab.
                             InstantiateTo<
                             CostumeDonationListItem>(
                                          itemSources[index].transform);

            InitializeViewItem(
                listItem,
                costumeItems[index],
                index);


            listItems.Add(listItem);
        }

        grid.repositionNow = true;

        scrollView.ResetPosition();
        // Set after the initial fill, so later scrolling rebinds recycled slots to other costumes.
        scrollView.onUpdateItem =
               InitForItemAtIndex;
    }

    void InitializeViewItem(
           CostumeDonationListItem item,
           CostumeItemModel costumeItem,
           int index)
    {
        // Prefixes a 1-based, four-digit index; for example, index 4 on "Item" gives "0005_Item".
        item.gameObject.name =
                string.Format("{0:0000}_{1}",
                    index + 1,
                    item.gameObject.name);

        item.transform.localScale = new Vector3(itemScale, itemScale, 1f);
        item.Initialize(costumeItem);
        item.onTap = OnTapItem;
        // Releasing an item hides the picker and detail view but keeps the selection, while
        // dragging also clears the selection.
        item.onPressUp =
               () =>
               {
                   CloseColorPicker();

                   if (detailView != null)
                   {
                       detailView.Close();
                   }
               };

        item.onDrag =
               () =>
               {
                   CloseColorPicker();
                   ResetSelect();

                   if (detailView != null)
                   {
                       detailView.Close();
                   }
               };
        item.onLongPress = OnLongPressItem;

    }

    /// <summary>
    /// Called by the scroll view with the first costume index for a run of slot transforms. For
    /// example, with 20 costumes, index 18 and four transforms, slots 0 and 1 show costumes 18 and
    /// 19 while slots 2 and 3 are hidden. A slot holding no list item component is hidden too.
    /// </summary>
    void InitForItemAtIndex(int index,
           System.Collections.Generic.List<Transform> transforms)
    {
        for (var i = 0; i < transforms.Count; i++)
        {
            var costumeIndex = index + i;

            var items =
                transforms[i].GetComponentsInChildren<
                CostumeDonationListItem>(true);

            if (costumeIndex < costumeItems.Count && items.Length > 0)
            {
                transforms[i].gameObject.SetActive(true);
                InitializeViewItem(items[0], costumeItems[costumeIndex],
                    index);
            }
            else
            {
                transforms[i].gameObject.
                         SetActive(false);
            }
        }


    }


    void OnTapItem(CostumeDonationListItem listItem)
    {
        // Tapping the already selected item while its picker exists toggles the selection off.
        if (currentListItem == listItem && colorPicker != null)
        {
            ResetSelect();
            CloseColorPicker();
            return;
        }

        CloseColorPicker();
        // When the picker reports that it moved, the selection is dropped.
        OpenColorPicker(
               listItem,
               (p) =>
               {
                   ResetSelect();
               });
    }

    void OpenColorPicker(CostumeDonationListItem listItem,
           System.Action<CostumeColorPicker> onPickerMoved)
    {
        // Selecting first sets currentListItem, which OnSelectCostumeColor reads once a color is
        // chosen.
        SelectItem(listItem);

        var item = listItem.CostumeItemModel;
        // Selectable option, so the player's color choices come back through OnColorSelected.
        var option = CostumeColorPicker.Option.Selectable(true);

        colorPicker =
               SingletonBehaviour<UIManager>.Instance
                           .GenerateUI<CostumeColorPicker>();
        colorPicker.Initialize(item, scrollView.panel, listItem, option);
        colorPicker.offset = new Vector2(0, ColorPickerPosY);
        colorPicker.OnColorSelected = OnSelectCostumeColor;
        colorPicker.OnPickerMoved = onPickerMoved;
        // Starts with no color chosen, which matches isSelectingColor being false.
        colorPicker.ResetSelectColor();
        colorPicker.Open();
    }

    void SelectItem(CostumeDonationListItem listItem)
    {
        // Switching to another item drops the old check frame and color state; re-selecting the
        // same item keeps them.
        if (currentListItem != null && currentListItem != listItem)
        {
            currentListItem.SetCheckFrame(false);
            isSelectingColor = false;
        }

        currentListItem = listItem;
        currentListItem.SetCheckFrame(true);

        UpdateRightContents();
    }

    void OnLongPressItem(CostumeDonationListItem listItem)
    {
        CloseColorPicker();
        OpenCostumeDetailView(listItem);
    }


    void OnSelectCostumeColor(
           Model.MstCostume mstCostume,
           Model.MstCostumeColor mstCostumeColor)
    {
        // Choosing the already selected color again deselects it and zeroes the limit.
        if (currentCostumeColor == mstCostumeColor)
        {
            currentCostumeColor = null;
            colorPicker.ResetSelectColor();
            isSelectingColor = false;
            maxAmount = 0;
        }
        else
        {
            currentCostumeColor = mstCostumeColor;
            isSelectingColor = true;
            // The limit is how many of this color the player owns.
            maxAmount =
                   currentListItem.CostumeItemModel
                                  .AmountOfColor(mstCostumeColor);
            var itemRecipe =
                   MstItemRecipe.FindByMstItemId(
                          mstCostume.CostumePattern.Id);
            // The reward defaults to exp and switches to rank points when an owned item matching
            // any recipe ingredient has mstItemId 10000.
            isFreeCostume = true;
            foreach (var ingredient in itemRecipe.Ingredients)
            {
                var item =
                       Game.User.Items.FindByMstID(ingredient.MstItemId);
                if (item.mstItemId == 10000)
                {
                    isFreeCostume = false;
                }
            }
        }

        // The donation amount starts at the full owned count; for example, owning 3 of a color
        // preselects 3.
        possesionAmount = maxAmount;
        possesionAmountLabel.text = possesionAmount.ToString();
        UpdateRightContents();
    }

    /// <summary>
    /// Public so the enclosing window can close the picker when it closes. Amounts are not reset
    /// here, but the next UpdateRightContents zeroes them because isSelectingColor becomes false.
    /// </summary>
    public void CloseColorPicker()
    {
        if (colorPicker != null)
        {
            colorPicker.Close();
        }
        currentCostumeColor = null;
        isSelectingColor = false;
    }

    void OpenCostumeDetailView(CostumeDonationListItem listItem)
    {
        // No new detail view is opened while this field already holds one.
        if (detailView != null)
        {
            return;
        }

        detailView =
               SingletonBehaviour<UIManager>.Instance.
                          GenerateUI<
                          CostumeDetailView>();

        AddChild(detailView);
        // Raised above this view's depth so the detail view is layered over it.
        detailView.BaseDepth += 2;

        var mstCostume = listItem.CostumeItemModel.MstCostume;
        detailView.Initialize(
               mstCostume,
               listItem.transform,
               CostumeDetailView.ShowType.Description);

        // Items whose screen y is below half the screen height get the positive offset, and the
        // others get the negative one.
        if (UIManager.WorldToScreenPoint(listItem.transform.position).y
               < Screen.height / 2)
        {
            detailView.offset = new Vector2(0,
                   CostumeDetailPivotTop);
        }
        else
        {
            detailView.offset =
                   new Vector2(0,
                          CostumeDetailPivotBottom);
        }

        detailView.Open();
    }

    /// <summary>
    /// Label and gauge show the total of all available costumes against the costume cabin's
    /// capacity, whatever is selected.
    /// </summary>
    void UpdateRightContents()
    {
        UpdateCostumeAmountLabel(
               costumeItems.TotalAmount,
               Game.User.Facilities.CostumeCabin.Capacity);

        UpdateCostumeAmountGauge(
               costumeItems.TotalAmount,
               Game.User.Facilities.CostumeCabin.Capacity);

        UpdateCostumeAmountDetails();
    }

    void UpdateCostumeAmountLabel(int totalAmount, int capacityAmount)
    {
        costumeAmountLabel.text =
               string.Format("{0}/{1}", totalAmount, capacityAmount);
    }

    void UpdateCostumeAmountGauge(int totalAmount, int capacityAmount)
    {
        // Fill ratio; for example, 30 costumes in a cabin of 50 gives 0.6.
        var amount =
               (float)totalAmount / (float)capacityAmount;
        slider.value = amount;
    }

    void
        UpdateCostumeAmountDetails()
    {
        // Without a chosen color the amounts are forced to zero, which is how ResetSelect and
        // CloseColorPicker show up on the display.
        if (!isSelectingColor)
        {
            possesionAmount = 0;
            maxAmount = 0;
            possesionAmountLabel.text =
                   possesionAmount.ToString();
        }

        gainRewardTitleLabel.gameObject.SetActive(isSelectingColor);
        gainRewardAmountLabel.gameObject.SetActive(isSelectingColor);
        // While a color is chosen exactly one reward icon shows, picked by isFreeCostume.
        expIcon.gameObject.SetActive(isSelectingColor && isFreeCostume);
        rankIcon.gameObject.SetActive(isSelectingColor && !isFreeCostume);
        nothingSelectLabel.gameObject.SetActive(!isSelectingColor);
        // The reward amount shown equals the donation count, the same value GainReward later
        // receives.
        gainRewardAmountLabel.text =
                possesionAmount.ToString();
        if (isFreeCostume)
        {
            SetExpRewardLabel();
        }
        else {
            SetRankRewardLabel();
        }
    }

    void SetExpRewardLabel()
    {
        gainRewardTitleLabel.text = Localization.Get("CostumeDonationView.GainReward.Exp");
    }

    void SetRankRewardLabel()
    {
        gainRewardTitleLabel.text = Localization.Get("CostumeDonationView.GainReward.Rank");
    }

    void OnPressOther(ApparelPressDetector detector, bool isPressed)
    {
        // Presses on the detectors do nothing unless an item is selected.
        if (currentListItem == null)
        {
            return;
        }
        ResetSelect();
    }

    public void OnPlusButtonClicked(float pressedTime)
    {
        // Each click adds one, up to maxAmount.
        if (possesionAmount < maxAmount)
        {
            possesionAmount++;
        }
        possesionAmountLabel.text = possesionAmount.ToString();
        UpdateRightContents();
    }

    public void OnMinusButtonClicked(float pressedTime)
    {
        // While a color is chosen at least one must be donated; otherwise the floor is 0.
        var minNum = isSelectingColor ? 1 : 0;
        if (possesionAmount > minNum)
        {
            possesionAmount--;
        }
        possesionAmountLabel.text = possesionAmount.ToString();
        UpdateRightContents();
    }

    public void OnDonateButtonClicked()
    {
        // Without a chosen color, an error message is shown instead of the confirmation.
        if (!isSelectingColor)
        {
            ConfirmWindow.GenerateOK(Localization.Get("CostumeDonationView.Error.Message"));
            return;
        }

        var window =
               SingletonBehaviour<UIManager>.Instance.
                      PresentUI<CostumeDonationConfirmWindow>();

        window.Initialize(
               currentListItem.CostumeItemModel.MstCostume,
               currentCostumeColor,
               possesionAmount,
               isFreeCostume);

        // The donation request is only sent after the player confirms.
        window.OnOK = () =>
               {
                   window.Close();
                   Donate();
               };

        window.OnCancel = () =>
               {

                   window.Close();
               };
    }

    void Donate()
    {
        // The reward and the owned-count decrease read possesionAmount when they run, so they are
        // chained before the step that overwrites it with the recomputed maxAmount. The final
        // UpdateView clears the selection and rebuilds the list from the refreshed collection. A
        // conflict response shows its message in an OK dialog.
        CostumeDonationModel.
                    Donate(currentListItem.CostumeItemModel.MstCostume.Id,
                       currentCostumeColor.Id,
                            possesionAmount)
                     .WithLock(
                            UIManager.LockType.Transparent)
                     .Done(
                            _ => GainReward(possesionAmount))
                     .Done(
                            _ => currentListItem.
                                  CostumeItemModel.
                                  DecreaseAmount(
                                         currentCostumeColor,
                                         possesionAmount))
                     .Done(
                            _ => maxAmount =
                                   currentListItem.
                                                  CostumeItemModel
                                                  .AmountOfColor(
                                         currentCostumeColor))
                     .Done(
                            _ => possesionAmount = maxAmount)
                     .Done(
                            _ => possesionAmountLabel.text =
                                   possesionAmount.ToString())
                     .Done(
                            _ => costumeItems =
                                   Game.User.Costumes.Avilable)
                     .Done(
                            _ => UpdateView())
                     .Conflict((string message) =>
                            {
                                ConfirmWindow.GenerateOK(message);
                            });
    }

    void GainReward(int amount)
    {
        // Reward icons are launched from Vector3.zero with the homing icon type.
        var position = Vector3.zero;
        if (isFreeCostume)
        {
            IngameController.Instance
                .AddExp(amount, position,
                IconLauncher.Type.Homing);
        } else {
            IngameController.Instance
                  .AddRankPoint(amount, position,
                IconLauncher.Type.Homing);
        }
    }

}
