/*
 * Builds the calendar grid for either the normal or the special login bonus, and hosts the costume
 * color picker that cells ask for. SetCalendarContents sorts that bonus's rewards by day and
 * creates one cell per day. The cell is a single-reward cell when the day has one reward or one
 * already received, and a random cell with all candidates otherwise. Each cell's callbacks point
 * back to this view, and UpdateItemView later finds a cell by RewardId to mark it received.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Model;

public class CalendarView : BaseUI {

  [SerializeField] Prefab calendarItem;
  [SerializeField] UIGrid grid;
  [SerializeField] UIScrollView scrollView;
  [SerializeField] UILabel termLabel;
  [SerializeField] UIAvatarView maidView;
  [SerializeField] UILabel titleLabel;
  [SerializeField] UIButton changeButton;

  /// <summary>
  /// Setting a non-null action shows the change button, and setting null hides it.
  /// </summary>
  public Action OnChangeButton {
    get {
      return this.onChangeButton;
    }
    set {
      this.changeButton.gameObject.SetActive(value != null);
      this.onChangeButton = value;
    }
  }

  CostumeColorPicker colorPicker;
  Model.MstCostumeColor currentCostumeColor;
  System.Action onChangeButton;

  List<CalendarItem> items = new List<CalendarItem>();

  public void Initialize(bool isSpecial) {
    SetCalendarContents(isSpecial);
    SetLabel(isSpecial);
    maidView.Load(DummyAvatarModelFactory.Maid(), null);
    maidView.Control.ChangeAnimation(AnimationRequest.Idle());

    // The normal calendar shows the change button only while a special bonus exists and is active;
    // the special calendar leaves the button as it is.
    if (!isSpecial) {
      var active = Game.Opr.specialLoginBonus != null && Game.Opr.specialLoginBonus.IsActive;
      changeButton.gameObject.SetActive(active);
    }
  }

  public void SetCalendarContents(bool isSpecial) {
    List<OprLoginBonusReward> rewards;
    if (!isSpecial) {
      rewards = Game.Opr.normalLoginBonus.rewards;
    } else {
      rewards = Game.Opr.specialLoginBonus.rewards;
    }

    List<int> duplicateRewardList = new List<int>();
    Util.DeleteAllChildren(grid.transform);
    // The in-place sort puts each day's cells in grid order. For example, days [1,2,2,3] give one
    // cell for day 1, one shared cell for the two day-2 rewards, and one for day 3.
    rewards.Sort((l, r) => { return l.day - r.day; });
    foreach (var reward in rewards) {
      Predicate<OprLoginBonusReward> isSameDay = r => r.day == reward.day;

      var rewardList = rewards.FindAll(isSameDay);

      if (rewardList.Count <= 1) {
        var item = calendarItem.InstantiateTo<CalendarItem>(grid.transform);
        item.Initialize(reward);
        items.Add(item);    
      } else if (!duplicateRewardList.Exists(d => d == rewardList[0].day)) {
        // A day whose candidate is already claimed shows that reward as a single-reward cell.
        if (rewardList.Exists(r => r.IsReceived)) {
          var receivedReward = rewardList.Find(r => r.IsReceived);
          var item = calendarItem.InstantiateTo<CalendarItem>(grid.transform);
          item.Initialize(receivedReward);
          items.Add(item);
        } else {
          // 複数の異なった報酬がある場合。
          var item = calendarItem.InstantiateTo<CalendarItem>(grid.transform);
          item.InitializeRandomItem(rewardList.ToArray());
          items.Add(item);
        }
        duplicateRewardList.Add(rewardList[0].day);
      }
    }
    foreach (var item in items) {
      item.onCreateColorPicker = OnCreateColorPicker;
      item.onCloseColorPicker = OnCloseColorPicker;
    }
    scrollView.ResetPosition();
  }

  /// <summary>
  /// A random cell matches only after one of its candidates is flagged received.
  /// </summary>
  public void UpdateItemView(int rewardId) {
    var item = items.Find(i => i.RewardId == rewardId);
    item.UpateReceivedView();
  }

  void SetLabel(bool isSpecial) {
    if (!isSpecial) {
      OprLoginBonus bonus = Game.Opr.normalLoginBonus;
      titleLabel.text = Localization.Format("CalendarLoginBonus.Title", bonus.month);
    } else {
      OprLoginBonus bonus = Game.Opr.specialLoginBonus;
      termLabel.text = Localization.Format("NavigationBar.Term", bonus.startAt.ToString("M/d"), bonus.endAt.ToString("M/d"));
    }
  }

  public void OnChangeView() {
    if (OnChangeButton != null) {
      OnChangeButton();
    }
  }

  /// <summary>
  /// Shows the user's costume for the pattern in a color picker. The picker is offset to the right
  /// for cells in the left half of the screen and to the left otherwise.
  /// </summary>
  void OnCreateColorPicker(Model.MstItem mstItem, CalendarItem item) {
    var mstCostume = Model.MstCostume.FindByPatternID(mstItem.Id);
    var costumes = Game.User.Costumes;
    var userCostume = costumes.FindByMstCostume(mstCostume);
    colorPicker = SingletonBehaviour<UIManager>.Instance.GenerateUI<CostumeColorPicker>();
    colorPicker.Initialize(userCostume, item, (CostumeColorPicker.Option)null);
    colorPicker.MainPanel.sortingOrder = 10;
    if (UIManager.WorldToScreenPoint(item.transform.localPosition).x <= Screen.width / 2 ) {
      colorPicker.offset = new Vector2(160, 30);
    } else {
      colorPicker.offset = new Vector2(-160, 30);
    }
    colorPicker.OnColorSelected = OnSelectCostumeColor;
    colorPicker.ResetSelectColor();
    colorPicker.Open();
    GetComponentInParent<BaseUI>().AddChild(colorPicker);
  }

  /// <summary>
  /// Picking the current color again clears the selection and closes the mannequin preview; any
  /// other color opens the preview in that color.
  /// </summary>
  private void OnSelectCostumeColor(Model.MstCostume mstCostume, Model.MstCostumeColor mstCostumeColor) {
    if (colorPicker == null) { return; }

    if (this.currentCostumeColor == mstCostumeColor) {
      currentCostumeColor = null;
      colorPicker.CloseMannequinPanel();
      colorPicker.ResetSelectColor();
      return;
    }

    currentCostumeColor = mstCostumeColor;
    colorPicker.OpenMannequinPanel(mstCostume, mstCostumeColor);
  }

  private void OnCloseColorPicker() {
    if (colorPicker != null) {
      colorPicker.Close();
    }
  }

}
