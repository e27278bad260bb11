/*
 * Hosts the business event reward screen with four tabs: send, point, ranking and friend-support
 * ranking. Each tab opens a child view through OpenView, which replaces the previous child,
 * fetches the current reward state, and then runs a per-tab callback. That callback initializes
 * the child and wires its item events back to this class. Clicking a reward that maps to a costume
 * toggles a color picker, and a long press opens a recipe detail panel. Press-ups, drags, outside
 * presses and tab switches close these through CloseColorPicker and CloseCostumeDetailView.
 * currentTabType, currentView, colorPicker, selectCostume and detailUI are the state these
 * handlers share.
 */
using UniRx;
using UnityEngine;

public class BusinessRewardView : BaseUI
{
    /// <summary>
    /// The enum order must match the button array indices, because ChangeSelectButton compares each
    /// index with (int)tabType; Send is 0.
    /// </summary>
    private enum TabType
    {
        Send,
        Point,
        Ranking,
        GodFriendRanking,
    }

    [SerializeField]
    private string buttonBackName;

    /// <summary>
    /// activeSpriteName marks the selected tab button, and negativeSpriteName marks the others.
    /// </summary>
    [SerializeField]
    private string activeSpriteName;

    [SerializeField]
    private string negativeSpriteName;

    /// <summary>
    /// Initialize places a loading icon here and deletes it once the first send-tab data has
    /// loaded.
    /// </summary>
    [SerializeField]
    private UnityEngine.GameObject loadingIconPos;

    [SerializeField]
    private UIButton[] rewardButtonArray;

    [SerializeField]
    private UISprite[] rewardButtonSpriteArray;

    [SerializeField]
    private UnityEngine.GameObject changeRewardMenu;

    [SerializeField]
    private UnityEngine.GameObject navigationBar;

    [SerializeField]
    private UIButton backButton;

    /// <summary>
    /// OpenView shows this object whenever the current event is not active.
    /// </summary>
    [SerializeField]
    private UnityEngine.GameObject eventTermination;

    [SerializeField]
    private string itemClickSe;

    [SerializeField]
    private ApparelPressDetector[] pressDetectors;

    [SerializeField]
    private Prefab detailUIPrefab;

    /// <summary>
    /// Parent of the detail panel; CloseCostumeDetailView deletes all of its children.
    /// </summary>
    [SerializeField]
    private UnityEngine.GameObject detailUIPosition;

    /// <summary>
    /// The child view of the active tab. OpenView compares it with the child it created so that a
    /// late data reply for a replaced tab is dropped.
    /// </summary>
    private BaseUI currentView;

    private TabType currentTabType;

    /// <summary>
    /// This field keeps its reference after Close. The toggle check in OnItemClick also tests
    /// selectCostume, which CloseColorPicker resets to null.
    /// </summary>
    private CostumeColorPicker colorPicker;

    private Model.MstCostume selectCostume;

    private Model.MstCostumeColor selectCostumeColor;

    /// <summary>
    /// While this is non-null, a further long press opens no new panel. Only CloseCostumeDetailView
    /// clears it.
    /// </summary>
    private ProduceDetailUI detailUI;

    public override void Awake()
    {
        base.Awake();
        this.localNavigation = new NavigationController(this, NavigationController.NavigationType.Stack);
    }

    private void Start()
    {
        if (this.navigation.RootUI == this)
        {
            this.backButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the send tab with isChange false and skips the same-tab check that the button handlers
    /// do. Only this path removes the loading icon after the data arrives.
    /// </summary>
    public void Initialize()
    {
        LoadingIcon.InstantiateTo(this.loadingIconPos, false, LoadingIcon.Type.Default);
        this.OpenView("BusinessRewardSendView", false, (c) =>
        {
            var view = currentView as BusinessRewardSendView;
            view.InitializeView(Game.Evt.business, c.receivedRewardIds, c);
            view.onItemClick = this.OnRewardItemClick;
            view.onItemLongPress = this.OnRewardItemLongPress;
            view.onItemPressUp = () =>
            {
                this.CloseColorPicker();
                this.CloseCostumeDetailView();
            };
            view.onItemDrag = () =>
            {
                this.CloseColorPicker();
                this.CloseCostumeDetailView();
            };
            view.onPressOther = OnPressOther;
            Util.DeleteAllChildren(loadingIconPos.transform);
        });
        // The highlight and currentTabType change at once, before the data reply, so a second
        // click on the same tab returns early.
        this.ChangeSelectButton(TabType.Send);

        foreach (var pressDetector in pressDetectors)
        {
            pressDetector.onPressed = this.OnPressOther;
        }
    }

    public void OnRewardSendButtonlicked()
    {
        if (this.currentTabType == TabType.Send)
        {
            return;
        }

        // The send and point tabs wire onPressOther; the two ranking tabs do not.
        this.OpenView("BusinessRewardSendView", true, (c) =>
        {
            var view = currentView as BusinessRewardSendView;
            view.InitializeView(Game.Evt.business, c.receivedRewardIds, c);
            view.onItemClick = this.OnRewardItemClick;
            view.onItemLongPress = this.OnRewardItemLongPress;
            view.onItemPressUp = () =>
            {
                this.CloseColorPicker();
                this.CloseCostumeDetailView();
            };
            view.onItemDrag = () =>
            {
                this.CloseColorPicker();
                this.CloseCostumeDetailView();
            };
            view.onPressOther = OnPressOther;
        });
        this.ChangeSelectButton(TabType.Send);
    }

    public void OnRewardPointButtonClicked()
    {
        if (this.currentTabType == TabType.Point)
        {
            return;
        }

        this.OpenView("BusinessRewardPointView", true, (c) =>
        {
            var view = currentView as BusinessRewardPointView;
            view.InitializeView(Game.Evt.business, c.receivedRewardIds, c);
            view.onItemClick = this.OnRewardItemClick;
            view.onItemLongPress = this.OnRewardItemLongPress;
            view.onItemPressUp = () =>
            {
                this.CloseColorPicker();
                this.CloseCostumeDetailView();
            };
            view.onItemDrag = () =>
            {
                this.CloseColorPicker();
                this.CloseCostumeDetailView();
            };
            view.onPressOther = OnPressOther;
        });
        this.ChangeSelectButton(TabType.Point);
    }

    public void OnRewardRankingButtonClicked()
    {
        if (this.currentTabType == TabType.Ranking)
        {
            return;
        }

        this.OpenView("BusinessRewardRankingView", true, (c) =>
        {
            var view = currentView as BusinessRewardRankingView;
            view.InitializeView(Game.Evt.business, c.receivedRewardIds, c);
            view.onItemClick = this.OnRewardItemClick;
            view.onItemLongPress = this.OnRewardItemLongPress;
            view.onItemPressUp = () =>
            {
                this.CloseColorPicker();
                this.CloseCostumeDetailView();
            };
            view.onItemDrag = () =>
            {
                this.CloseColorPicker();
                this.CloseCostumeDetailView();
            };
        });
        this.ChangeSelectButton(TabType.Ranking);
    }

    public void OnRewardGodFriendRankingButtonClicked()
    {
        if (this.currentTabType == TabType.GodFriendRanking)
        {
            return;
        }

        this.OpenView("BusinessRewardFriendSupportRankingView", true, (c) =>
        {
            var view = currentView as BusinessRewardFriendSupportRankingView;
            view.InitializeView(Game.Evt.business, c.receivedRewardIds, c);
            view.onItemClick = this.OnRewardItemClick;
            view.onItemLongPress = this.OnRewardItemLongPress;
            view.onItemPressUp = () =>
            {
                this.CloseColorPicker();
                this.CloseCostumeDetailView();
            };
            view.onItemDrag = () =>
            {
                this.CloseColorPicker();
                this.CloseCostumeDetailView();
            };
        });
        this.ChangeSelectButton(TabType.GodFriendRanking);
    }

    public void OnBackButtonClicked()
    {
        if (this.navigation != null)
        {
            this.navigation.Back();
        }
    }

    /// <summary>
    /// Input stays locked until the new child view reports that it has appeared. Data is fetched
    /// after the view opens, and onLoad is skipped if this UI or the child was destroyed, or another
    /// tab replaced the child, before the reply arrived.
    /// </summary>
    private void OpenView(string generatingViewName, bool isChange, System.Action<BusinessRewardModel.CurrentState> onLoad)
    {
        LockUI();
        var childView = SingletonBehaviour<UIManager>.Instance.GenerateUI<BaseUI>(generatingViewName);
        // Input unlocks only when the new child reports it has appeared.
        childView.OnAppeared = () => UnlockUI();
        AddChild(childView);
        if (this.currentView != null)
        {
            // The previous child is closed before currentView is switched, so the guard below
            // rejects replies meant for it.
            this.currentView.Close();
        }
        this.currentView = childView;
        this.currentView.Open(isChange);

        BusinessRewardModel.Index().Done(cs =>
        {
            if (!AlreadyDestroyed() && currentView == childView && !childView.AlreadyDestroyed())
            {
                onLoad(cs);
            }
        });

        // The event-termination banner is updated as each view opens, not when the reply arrives.
        this.eventTermination.SetActive(!EvtBusiness.Current.IsActive);
    }

    /// <summary>
    /// For example, with Point (1), button 1 gets activeSpriteName and buttons 0, 2 and 3 get
    /// negativeSpriteName. The loop runs over rewardButtonArray, so the sprite array must be at
    /// least as long.
    /// </summary>
    private void ChangeSelectButton(TabType tabType)
    {
        this.currentTabType = tabType;
        for (int i = 0; i < rewardButtonArray.Length; i++)
        {
            var spriteName = (i == (int)tabType) ? this.activeSpriteName : this.negativeSpriteName;
            this.rewardButtonSpriteArray[i].spriteName = spriteName;
            this.rewardButtonArray[i].normalSprite = spriteName;
        }
    }

    /// <summary>
    /// Only rewards whose item id maps to a costume pattern open the picker; any other click closes
    /// it.
    /// </summary>
    private void OnRewardItemClick(BusinessRewardItemBase item)
    {
        Model.MstCostume mstCostume = null;
        if (item != null && item.EvtBusinessReward != null && item.EvtBusinessReward.mstItemId.HasValue)
        {
            mstCostume = Model.MstCostume.FindByPatternID(item.EvtBusinessReward.mstItemId.Value);
        }

        if (mstCostume == null)
        {
            this.CloseColorPicker();

            return;
        }

        this.OnItemClick(item, mstCostume);
    }

    private void OnItemClick(UnityEngine.Component viewItem, Model.MstCostume mstCostume)
    {
        if (!string.IsNullOrEmpty(this.itemClickSe))
        {
            SingletonBehaviour<SoundManager>.Instance.PlaySound(this.itemClickSe);
        }

        // Clicking the costume whose picker is open closes it; any other costume replaces it with
        // a new picker.
        if (this.selectCostume == mstCostume && this.colorPicker != null)
        {
            this.CloseColorPicker();
        }
        else
        {
            this.CloseColorPicker();
            this.selectCostume = mstCostume;
            this.OpenColorPicker(viewItem, this.selectCostume);
        }
    }

    /// <summary>
    /// The point and friend-support views have their select icons hidden here, the send view hides
    /// its own in its own handler, and the ranking tab needs nothing. The picker closes in every
    /// case.
    /// </summary>
    public void OnPressOther(ApparelPressDetector detector, bool isPressed)
    {
        switch (this.currentTabType)
        {
            case TabType.Point:
                var pointView = this.currentView as BusinessRewardPointView;
                pointView.HideSelectIcon();
                break;
            case TabType.GodFriendRanking:
                var godFriendView = this.currentView as BusinessRewardFriendSupportRankingView;
                godFriendView.HideSelectIcon();
                break;
            default:
                break;
        }

        this.CloseColorPicker();
    }

    private void OpenColorPicker(UnityEngine.Component viewItem, Model.MstCostume mstCostume)
    {
        var costumes = Game.User.Costumes;
        var costumeItemModel = costumes.FindByMstCostume(mstCostume);

        this.colorPicker = SingletonBehaviour<UIManager>.Instance.GenerateUI<CostumeColorPicker>();
        this.colorPicker.Initialize(costumeItemModel, viewItem);
        // The picker is shifted 60 units upward.
        this.colorPicker.offset = new UnityEngine.Vector2(0f, 60);
        this.colorPicker.OnColorSelected = this.OnSelectCostumeColor;
        this.colorPicker.ResetSelectColor();
        this.colorPicker.Open();
    }

    public void CloseColorPicker()
    {
        if (this.colorPicker != null)
        {
            this.colorPicker.Close();
        }

        this.selectCostume = null;
        this.selectCostumeColor = null;
    }

    /// <summary>
    /// Choosing the selected color again clears the selection and closes the mannequin panel; a
    /// different color opens the panel for that costume and color.
    /// </summary>
    private void OnSelectCostumeColor(Model.MstCostume mstCostume, Model.MstCostumeColor mstCostumeColor)
    {
        if (this.selectCostumeColor == mstCostumeColor)
        {
            this.selectCostumeColor = null;
            this.colorPicker.CloseMannequinPanel();
            this.colorPicker.ResetSelectColor();
        }
        else
        {
            this.selectCostumeColor = mstCostumeColor;
            this.colorPicker.OpenMannequinPanel(mstCostume, mstCostumeColor);
        }
    }

    /// <summary>
    /// The picker is closed and select icons are hidden before any detail panel opens, and the
    /// panel opens only for costume rewards.
    /// </summary>
    private void OnRewardItemLongPress(BusinessRewardItemBase item)
    {
        CloseColorPicker();
        switch (this.currentTabType)
        {
            case TabType.Point:
                var pointView = this.currentView as BusinessRewardPointView;
                pointView.HideSelectIcon();
                break;
            case TabType.GodFriendRanking:
                var godView = this.currentView as BusinessRewardFriendSupportRankingView;
                godView.HideSelectIcon();
                break;
            default:
                break;
        }

        Model.MstCostume mstCostume = null;
        if (item != null && item.EvtBusinessReward != null && item.EvtBusinessReward.mstItemId.HasValue)
        {
            mstCostume = Model.MstCostume.FindByPatternID(item.EvtBusinessReward.mstItemId.Value);
        }

        if (mstCostume == null)
        {
            return;
        }

        this.OnItemLongPress(item, mstCostume);
    }

    private void OnItemLongPress(UnityEngine.Component viewItem, Model.MstCostume mstCostume)
    {
        if (this.detailUI != null)
        {
            return;
        }

        // The panel shows the recipe found for the costume's id.
        MstItemRecipe mstRecipe = MstItemRecipe.FindByMstCostumeId(mstCostume.Id);
        this.detailUI = this.detailUIPrefab.InstantiateTo<ProduceDetailUI>(this.detailUIPosition.transform);
        this.detailUI.Initialize(mstRecipe);

        float offsetY;
        // An item in the lower half of the screen gets the panel 196 units above it, and otherwise
        // 196 below. For example, with a screen height of 1920, an item at y 500 is under 960, so
        // the offset is +196. The offset is applied in the item's local space by TransformPoint.
        if (UIManager.WorldToScreenPoint(viewItem.transform.position).y < UnityEngine.Screen.height * 0.5F)
        {
            offsetY = 196f;
        }
        else
        {
            offsetY = -196f;
        }

        this.detailUI.transform.position = viewItem.transform.TransformPoint(new UnityEngine.Vector3(0, offsetY));
    }

    private void CloseCostumeDetailView()
    {
        // Clearing detailUI lets the next long press create a new panel.
        this.detailUI = null;
        Util.DeleteAllChildren(this.detailUIPosition.transform);
    }
}
