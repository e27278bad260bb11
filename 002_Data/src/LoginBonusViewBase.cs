/*
 * Abstract base for login-bonus calendar views. A subclass calls SetField to supply the rewards,
 * the butler text and a balloon, then calls Initialize. Initialize rebuilds the UITable with a
 * start cell, one cell per reward in day order and a butler cell, then scrolls to the current day
 * and places the maid. BeginAnimation waits for OnAppear, walks the maid one step, poses her, and
 * then runs the callback. OpenResultWindow presents the day's result; when that window closes, it
 * grants the reward and marks its cell as received.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public abstract class LoginBonusViewBase : BaseUI
{
    [SerializeField]
    private Prefab itemPrefab;
    [SerializeField]
    private Prefab startItemPrefab;
    [SerializeField]
    private Prefab butlerItemPrefab;
    [SerializeField]
    private UITable table;
    [SerializeField]
    private UIScrollView scrollView;
    [SerializeField]
    private TweenPosition tweenMaidPosition;
    [SerializeField]
    private UIAvatarView maidAvarar;
    [SerializeField]
    protected GameObject maidMessageBalloon;
    [SerializeField]
    private UISprite floorSprite;

    private LoginBonusModel.Reward reward;
    protected List<Model.LoginBonusRewardBase> rwdDataList;
    private string butlerMessage;
    private GameObject popupMaidBalloon;

    protected List<LoginBonusItem> bonusItems = new List<LoginBonusItem>();

    /// <summary>
    /// Set by OnAppear; the animation coroutine polls this flag before it starts.
    /// </summary>
    private bool appeared;

    /// <summary>
    /// Horizontal step per day cell, used for both the maid position and the scroll offset.
    /// </summary>
    private const int cellWidth = 116;
    /// <summary>
    /// The maid's walk distance. History views also use it as the maid's starting offset.
    /// </summary>
    private const float moveMaidPosX = 70;
    /// <summary>
    /// Fixed panel depth given to reward homing icons.
    /// </summary>
    private const int facilityReapUIPanelDepth = 580;

    protected override void OnAppear()
    {
        base.OnAppear();
        appeared = true;
    }


    public virtual void Initialize(LoginBonusModel.Reward reward, bool isHistory)
    {
        this.reward = reward;

        UpdateView(isHistory);
    }

    protected void SetField(List<Model.LoginBonusRewardBase> rwdList, string butlerText, GameObject maidBalloon)
    {
        rwdDataList = rwdList;
        // Sorts the caller's list in place, by ascending DayNumber.
        rwdDataList.Sort((a, b) => a.DayNumber.CompareTo(b.DayNumber));
        butlerMessage = butlerText;
        popupMaidBalloon = maidBalloon;   
    }

    protected void BeginAnimation(Action onEnd)
    {
        StartCoroutine(StartAnimationRoutine(onEnd));
    }

    private void SetupScrollView(int index)
    {
        table.Reposition();
        scrollView.ResetPosition();
        SetScrollViewPosition(index);
        ResizeFloorSprite();

        // Destroying the UITable component after layout freezes the cell positions; the cells
        // themselves remain.
        Destroy(table);
    }

    private void UpdateView(bool isHistory)
    {
        GenerateItems();

        var offset = 0f;
        int index = 0;
        
        if (isHistory)
        {
            // In a history view, today's reward is already received. Its cell is marked, the maid
            // starts one walk-length further on, and the scroll target moves one day ahead.
            var item = bonusItems.Find(b => b.DayNumber == reward.currentDay);
            if (item != null)
            {
                item.SetActiveRewardItem(false, true);
            }
            
            offset = moveMaidPosX;
            index = reward.currentDay + 1;
        }
        else
        {
            index = reward.currentDay;
        }

        SetupScrollView(index);
        SetMaidView(reward.currentDay, offset);
    }

    private void ResizeFloorSprite()
    {
        // Matches the floor width to the scroll content's bounds.
        floorSprite.width = (int)scrollView.bounds.size.x;
    }

    private void SetMaidView(int index, float offset)
    {
        maidAvarar.Load(DummyAvatarModelFactory.Maid());
        maidAvarar.Flip = true;

        var maidPosition = tweenMaidPosition.transform.localPosition;
        // Moves the maid one cell width per day after day 1. Day 3 adds 116 * 2 = 232 plus the
        // offset; day 0 or day 1 adds only the offset.
        maidPosition.x += cellWidth * Mathf.Clamp(index - 1, 0, int.MaxValue) + offset;
        tweenMaidPosition.transform.localPosition = maidPosition;
    }

    private void SetScrollViewPosition(int index)
    {
        // Worked example: index 5 gives ofs 464. With a bounds width of 1540, limitX is 770, so
        // the drag amount is 464 / 770 ≈ 0.60.
        var ofs = cellWidth * Mathf.Clamp(index - 1, 0, int.MaxValue);

        var centerX = 770;
        var limitX = scrollView.bounds.size.x - centerX;

        var dragAmount = ofs / limitX;

        scrollView.SetDragAmount(dragAmount, 0, false);
    }

    //-----------------------------------------------------------------------------
    // Private Methods
    
    private void GenerateItems()
    {
        Util.DeleteAllChildren(table.transform);

        InstantiateStartItem();
        GenerateRewardItems();
        InstantiateButlerItem(butlerMessage);
    }

    private void GenerateRewardItems()
    {
        bonusItems.Clear();
        foreach (var rwdData in rwdDataList)
        {
            InstantiateRewardItem(rwdData);
        }
    }

    private void InstantiateStartItem()
    {
        var obj = Util.InstantiateTo(table.gameObject, startItemPrefab);
        // Naming: the start cell becomes "item0000", reward cells are "item" plus a three-digit
        // day (day 5 gives "item005"), and the butler cell is "item9999".
        obj.name = string.Format("item{0:0000}", 0);
    }

    private void InstantiateButlerItem(string message)
    {
        var obj = Util.InstantiateTo<LoginBonusButlerItem>(table.gameObject, butlerItemPrefab);
        obj.name = string.Format("item{0:000}", 9999);
        obj.Initialize(message, AnimationRequest.Avatar.Idle(), scrollView.panel.depth + 1);
        obj.PlayPoseButler();
    }

    private void InstantiateRewardItem(Model.LoginBonusRewardBase rwdData)
    {
        var item = Util.InstantiateTo<LoginBonusItem>(table.gameObject, itemPrefab);
        item.name = string.Format("item{0:000}", rwdData.DayNumber);
        item.Initialize(rwdData, reward.currentDay);
        bonusItems.Add(item);
    }

    /// <summary>
    /// Waits until the view has appeared, pauses 0.5 s, and walks the maid. It then waits for the
    /// walk tween to end, poses her, pauses 1 s, and calls onEnd.
    /// </summary>
    private IEnumerator StartAnimationRoutine(Action onEnd)
    {
        while (!appeared)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        PlayWalkMaid();

        // This loop ends only when tweenMaidPosition.enabled becomes false, which
        // OnTweenPositionEnd does.
        while (tweenMaidPosition.enabled)
        {
            yield return null;
        }
        
        PlayPoseMaid();

        yield return new WaitForSeconds(1f);

        onEnd();
    }

    protected void OpenResultWindow()
    {
        // Picks the reward whose DayNumber equals the current day.
        var currentRwd = rwdDataList.Find(e => e.DayNumber == reward.currentDay);

        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<LoginBonusResultWindow>("LoginBonusResultWindow");
        window.Initialize(currentRwd, reward.loginBonusType);
        // When the result closes, the UI is unlocked, the balloon is hidden and the maid goes
        // idle. The reward is then granted and its cell is marked as received.
        window.OnDisappeared = delegate ()
        {
            SingletonBehaviour<UIManager>.Instance.Unlock();
            
            maidMessageBalloon.SetActive(false);
            maidAvarar.Control.ChangeAnimation(AnimationRequest.Avatar.Idle());

            GainAndHomingItem(currentRwd);

            var item = bonusItems.Find(b => b.DayNumber == currentRwd.DayNumber);
            item.SetActiveRewardItem(false, true);
        };
    }

    private void PlayWalkMaid()
    {
        maidAvarar.Control.ChangeAnimation(AnimationRequest.Avatar.Walk());
        StartMoveMaid();
    }

    private void StartMoveMaid()
    {
        var positionFrom = tweenMaidPosition.gameObject.transform.localPosition;
        tweenMaidPosition.from = positionFrom;
        tweenMaidPosition.to = positionFrom + new Vector3(moveMaidPosX, 0f, 0f);
        tweenMaidPosition.enabled = true;
    }

    private void PlayPoseMaid()
    {
        maidAvarar.Control.ChangeAnimation(AnimationRequest.Avatar.Working("LoginBonusMaid"));
        popupMaidBalloon.SetActive(true);
    }

    private void GainAndHomingItem(Model.LoginBonusRewardBase rwdData)
    {
        HomingIcon icon = null;
        var location = Vector3.zero;

        switch (rwdData.RewardCategory)
        {
            case Model.LoginBonusRewardCategory.Money:
                // Money and crystals are added to the user directly here. Items and costumes are
                // granted through IngameController, which returns the icon.
                Game.User.Money += rwdData.Amount;
                icon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingMoneyIcon(location, rwdData.Amount);
                break;
            case Model.LoginBonusRewardCategory.Crystal:
                Game.User.Crystal += rwdData.Amount;
                icon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingCrystalIcon(location, rwdData.Amount);
                break;
            case Model.LoginBonusRewardCategory.Item:
				var mstItem = Model.MstItem.FindById(rwdData.RewardId.Value);
                if(mstItem.IsCostumePattern) {
                    icon = IngameController.Instance.ObtainCostumePatternWithHomingIcon(mstItem, rwdData.Amount, location);
                }
                else {
                    icon = IngameController.Instance.ObtainItemWithHomingIcon (mstItem, rwdData.Amount, location);
                }
                break;
            case Model.LoginBonusRewardCategory.Facility:
                var mstShop = Model.MstShop.FindByFacilityID(rwdData.RewardId.Value);
                // The decoration is granted by the shop's facility id. The shop menu is refreshed
                // so it reflects the new decoration.
                SingletonBehaviour<FacilityManager>.Instance.AddPresentDecoration(mstShop.MstFacility.Id, rwdData.Amount);
                icon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingDecorationIcon(location, mstShop.ImagePath, rwdData.Amount);
                ShopStorage.Record(mstShop);
                IngameController.Instance.IngameUIRoot.Shop.UpdateMenuItem();
                break;
            case Model.LoginBonusRewardCategory.Costume:
                var mstCostume = Game.Mst.Costumes.FetchById(rwdData.RewardId.Value);
                var mstColor = Game.Mst.CostumeColors.FetchById(rwdData.RewardSubId.Value);
                icon = IngameController.Instance.ObtainCostumeWithHomingIcon(mstCostume, mstColor, rwdData.Amount, location);
                break;
            default:
                Debug.Log("Category not found.");
                break;
        }

        // An unknown category leaves icon null, so no effect is attached.
        if(icon != null) {
            SetHomingEffect(icon);
        }
    }

    private void SetHomingEffect(HomingIcon icon) {
        // Lifts the icon's panel to the fixed depth and attaches a follow effect as its child.
        icon.FacilityPanel.depth = facilityReapUIPanelDepth;
        Util.InstantiateTo(icon.gameObject, SharedPrefab.Find("UIEffFollow"));
    }

    public void OnTweenPositionEnd()
    {
        tweenMaidPosition.enabled = false;
    }

    public void OnPressScrollBar()
    {
        // Turns the horizontal scroll bar back on when it is pressed.
        if (!scrollView.horizontalScrollBar.enabled)
            scrollView.horizontalScrollBar.enabled = true;
    }
}
