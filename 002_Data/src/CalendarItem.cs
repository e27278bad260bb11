/*
 * Displays one day cell of a login bonus calendar. The cell shows either a single reward, with its
 * icon, amount, recommended wreath and received stamp, or, for a day with several candidate
 * rewards, a bag icon until one candidate is received. Initialize and InitializeRandomItem decide
 * which of the fields reward and rewards is set, and every later method branches on that.
 * SetSprite picks an icon per reward category, or builds a costume pattern icon in place of the
 * sprite. Pressing the cell opens a detail popup anchored on the side facing the screen centre,
 * and releasing or dragging closes it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class CalendarItem : MonoBehaviour {

  /// <summary> ランダムなアイテムを報酬にもつログボはこちらのアイコンを表示する </summary>
  [SerializeField] string RandomBagIconPath = "Icons/Item/Coin_0000";
  /// <summary>
  /// Instantiated under itemIcon when an Item reward is a costume pattern; that icon replaces the
  /// disabled sprite.
  /// </summary>
  [SerializeField] Prefab costumeItemIconPrefab;
  [SerializeField] UI2DSprite itemIcon;
  [SerializeField] UISprite wreathIcon;
  [SerializeField] UILabel amountLabel;
  /// <summary>
  /// Tint given to the icon, label and wreath once the reward is received.
  /// </summary>
  [SerializeField] Color receivedItemColor;
  [SerializeField] GameObject stamp;
  [SerializeField] GameObject block;
  /// <summary>
  /// Popup anchors: the Top pair is used for cells at or below the screen position of the world
  /// origin, the Bottom pair otherwise (see OpenDetailUI).
  /// </summary>
  [SerializeField] Transform detailBottomPos;
  [SerializeField] Transform detailTopPos;
  [SerializeField] Transform randomDetailBottomPos;
  [SerializeField] Transform randomDetailTopPos;

  /// <summary>
  /// CalendarView.UpdateItemView uses this to find the cell. It is the single reward's id, or for a
  /// random cell the id of the first received candidate, and -1 when there is neither, as for an
  /// unclaimed random day.
  /// </summary>
  public int RewardId {
    get {
      if (reward != null) {
        return reward.id;
      } else if (rewards != null) {
        if (rewards.Exists(r => r.IsReceived)) {
          return rewards.Find(r => r.IsReceived).id;
        }
      }
      return -1;    
    }
  }

  private BaseUI detailUI;
  /// <summary>
  /// Set only by SetSprite for costume patterns; while it is null, the received-color updates for
  /// it are skipped.
  /// </summary>
  InventoryCostumeItem costumePartternItem;
  /// <summary>
  /// After Initialize only reward is set; after InitializeRandomItem only rewards is set.
  /// </summary>
  OprLoginBonusReward reward;
  List<OprLoginBonusReward> rewards;

  /// <summary>
  /// Assigned by CalendarView; ItemDetailWindow raises it for costume pattern items instead of
  /// building a popup.
  /// </summary>
  public Action<Model.MstItem, CalendarItem> onCreateColorPicker;
  /// <summary>
  /// Raised on every press-down, so an open color picker closes before a new detail popup opens.
  /// </summary>
  public Action onCloseColorPicker;

  /// <summary>
  /// Clearing rewards makes RewardId and OpenDetailUI take the single-reward branch. SetSprite runs
  /// before the received styling so that a costume pattern icon already exists when it is tinted.
  /// </summary>
  public void Initialize(OprLoginBonusReward reward) {
    this.reward = reward;
    this.rewards = null;
    amountLabel.text = reward.amount.ToString();
    wreathIcon.gameObject.SetActive(reward.isRecommended);
    SetSprite();
    if (reward.IsReceived) {
      stamp.SetActive(true);
      itemIcon.color = receivedItemColor;
      amountLabel.color = receivedItemColor;
      wreathIcon.color = receivedItemColor;
      if (costumePartternItem != null) {
        costumePartternItem.SetColor(receivedItemColor);
      }
    }
  }

  /// <summary>
  /// The amount is blanked because it differs between candidates. The null check in the callback
  /// covers the cell being destroyed before the sprite finishes loading.
  /// </summary>
  public void InitializeRandomItem(params OprLoginBonusReward[] rewards) {
    this.rewards = new List<OprLoginBonusReward>(rewards);
    this.reward = null;
    amountLabel.text = string.Empty;
    AssetManager.Instance.Get<Sprite>(RandomBagIconPath, sprite => {
      if (itemIcon != null) { itemIcon.sprite2D = sprite; }
    });
  }

  /// <summary>
  /// Called after a claim succeeds. A single-reward cell only gets the stamp and tint. A random
  /// cell switches to its received candidate and rebuilds the sprite, so RewardId and later popups
  /// treat it as a single reward.
  /// </summary>
  public void UpateReceivedView() {
    if (reward != null) {
      stamp.SetActive(true);
      itemIcon.color = receivedItemColor;
      amountLabel.color = receivedItemColor;
    } else {
      this.reward = rewards.Find(r => r.IsReceived);
      this.rewards = null;
      SetSprite();
      stamp.SetActive(true);
      itemIcon.color = receivedItemColor;
      amountLabel.color = receivedItemColor;
      if (costumePartternItem != null) {
        costumePartternItem.SetColor(receivedItemColor);
      }
    }
  }

  /// <summary>
  /// Money and Crystal use fixed icons, Item uses the item image or a costume pattern icon,
  /// DecorationFacility uses the shop image, and Costume uses a thumbnail in the reward's color.
  /// Any other category throws. Each id is read with .Value, so the id that matches the category
  /// must be present.
  /// </summary>
  void SetSprite() {
    var path = string.Empty;

    // 受取未受取でスプライトが変わるのでDestroyする。
    if (costumePartternItem != null) {
      Util.DeleteAllChildren(itemIcon.transform);
    }

    switch (reward.rewardCategory) {
      case OprLoginBonusReward.Category.Money:
        path = "Icons/Item/Coin_0000";
        break;
      case OprLoginBonusReward.Category.Crystal:
        path = "Icons/Item/Crystal_0000";
        break;
      case OprLoginBonusReward.Category.Item:
        var mstItem = Model.MstItem.FindById(reward.mstItemId.Value);
        // A costume pattern gets a built icon instead of a sprite: the sprite is disabled and path
        // stays empty, so no sprite is loaded below.
        if (mstItem.IsCostumePattern) {
          itemIcon.enabled = false;
          // 新しくを作り直す
          costumePartternItem = Util.InstantiateTo<InventoryCostumeItem>(itemIcon.gameObject, costumeItemIconPrefab);

          var mstCostumePattern = Model.MstCostume.FindByPatternID(mstItem.Id);
          var costumes = Game.User.Costumes;
          var userCostumePattern = costumes.FindByMstCostume(mstCostumePattern);
          costumePartternItem.Initialize(userCostumePattern);
          // Both depths are derived from itemIcon so the built icon takes the sprite's place in
          // draw order, with IconDepth one above GenderIconDepth.
          costumePartternItem.GenderIconDepth = itemIcon.depth;
          costumePartternItem.IconDepth = itemIcon.depth + 1;
        } else {
          path = mstItem.ImagePath;
        }
        break;
      case OprLoginBonusReward.Category.DecorationFacility:
        var mstShop = Model.MstShop.FindByFacilityID(reward.mstDecorationFacilityId.Value);
        path = mstShop.ImagePath;
        break;
      case OprLoginBonusReward.Category.Costume:
        var mstCostume = Game.Mst.Costumes.FetchById(reward.mstCostumeId.Value);
        var mstColor = Game.Mst.CostumeColors.FetchById(reward.mstCostumeColorId.Value);
        path = mstCostume.ThumbnailPath(mstColor);
        break;
      default:
        throw new Exception("Category not found.");
    }

    // Empty only for a costume pattern, whose icon already exists.
    if (string.IsNullOrEmpty(path)) {
      return;
    }

    AssetManager.Instance.Get<Sprite>(path, sprite => {
      if (itemIcon != null) { itemIcon.sprite2D = sprite; }
    });
  }

  /// <summary>
  /// Press-down closes any color picker and then opens the detail popup; release closes the popup.
  /// </summary>
  void OnPress(bool isDown) {
    if (isDown) {
      if (onCloseColorPicker != null) {
        onCloseColorPicker();
      }
      OpenDetailUI();
    } else {
      if (detailUI != null) {
        detailUI.Close();
      }
    }
  }

  /// <summary>
  /// A drag, such as scrolling the calendar, closes the popup.
  /// </summary>
  void OnDrag() {
    if (detailUI != null) {
      detailUI.Close();
    }
  }

  /// <summary>
  /// At most one popup is open at a time. The cell's screen y is compared with the screen y of the
  /// world origin: for example, a cell at or below it uses the Top anchors with a bottom pivot.
  /// </summary>
  public void OpenDetailUI() {
    if (detailUI != null) {
      return;
    }

    Transform detailTransform = null;
    Transform randomDetailTransform = null;
    bool isButtomPivot;
    Vector3 worldPosition = UIManager.WorldToScreenPoint(transform.position);
    var worldCenter = UIManager.WorldToScreenPoint(Vector3.zero);
    if (worldPosition.y <= worldCenter.y) {
      detailTransform = detailTopPos;
      randomDetailTransform = randomDetailTopPos;
      isButtomPivot = true;
    } else {
      detailTransform = detailBottomPos;
      randomDetailTransform = randomDetailBottomPos;
      isButtomPivot = false;
    }

    if (reward != null) {
      detailUI = ItemDetailWindow(detailTransform);
    } else {
      detailUI = RandomItemDetailWindow(randomDetailTransform, isButtomPivot);
    }

    // Null for categories without a popup and for costume patterns, which go to the color picker
    // instead.
    if (detailUI == null) {
      return;
    }

    // The popup is attached to the enclosing BaseUI before Open. The color picker in CalendarView
    // is given the same sortingOrder.
    GetComponentInParent<BaseUI>().AddChild(detailUI);
    detailUI.MainPanel.sortingOrder = 10;
    detailUI.Open();
  }

  /// <summary>
  /// Ability and skill items get a parameter-up detail. Costume patterns raise onCreateColorPicker
  /// and return null. Other items get an inventory detail, and costumes get a description with a
  /// mannequin preview in the rewarded color. Money, Crystal and DecorationFacility return null.
  /// </summary>
  BaseUI ItemDetailWindow(Transform detailTransform) {
    BaseUI ui = null;

    switch (reward.rewardCategory) {
      case OprLoginBonusReward.Category.Item:
        var mstItem = Model.MstItem.FindById(reward.mstItemId.Value);
        if (mstItem.IsAbilityItem || mstItem.IsSkillItem) {
          ui = SingletonBehaviour<UIManager>.Instance.GenerateUI<ParamUpItemDetailUI>();
          (ui as ParamUpItemDetailUI).Initialize(mstItem, detailTransform, Vector3.zero);
        } else if (mstItem.IsCostumePattern) {
          if (onCreateColorPicker != null) {
            onCreateColorPicker(mstItem, this);  
          }
        } else {
          ui = SingletonBehaviour<UIManager>.Instance.GenerateUI<InventoryItemDetailUI>();
          (ui as InventoryItemDetailUI).Initialize(mstItem, detailTransform, Vector3.zero);
        }
        break;
      case OprLoginBonusReward.Category.Costume:
        var mstCostume = Game.Mst.Costumes.FetchById(reward.mstCostumeId.Value);
        ui = SingletonBehaviour<UIManager>.Instance.GenerateUI<CostumeDetailView>();
        var detailUi = ui as CostumeDetailView;
        detailUi.Initialize(mstCostume, detailTransform, CostumeDetailView.ShowType.Description);
        var mstCostumeColor = Game.Mst.CostumeColors.FetchById(reward.mstCostumeColorId.Value);
        detailUi.OpenMannequinPanel(mstCostume, mstCostumeColor);
        break;
    }

    return ui;
  }

  /// <summary>
  /// Collects one name per candidate, in reward order: localized names for coin and crystal, and
  /// master-data names for the other categories. A category not listed adds no name.
  /// </summary>
  BaseUI RandomItemDetailWindow(Transform detailTransform, bool isButtomPivot) {
    var ui = SingletonBehaviour<UIManager>.Instance.GenerateUI<ItemListDetailWindow>();
    List<string> itemName = new List<string>();
    foreach (var reward in rewards) {
      switch (reward.rewardCategory) {
        case OprLoginBonusReward.Category.Money:
          itemName.Add(Localization.Get("LoginBonusRewardItem.ItemName.Coin"));
          break;
        case OprLoginBonusReward.Category.Crystal:
          itemName.Add(Localization.Get("LoginBonusRewardItem.ItemName.Crystal"));
          break;
        case OprLoginBonusReward.Category.Item:
          var mstItem = Model.MstItem.FindById(reward.mstItemId.Value);
          itemName.Add(mstItem.Name);
          break;
        case OprLoginBonusReward.Category.DecorationFacility:
          var mstShop = Model.MstShop.FindByFacilityID(reward.mstDecorationFacilityId.Value);
          itemName.Add(mstShop.Name);
          break;
        case OprLoginBonusReward.Category.Costume:
          var mstCostume = Game.Mst.Costumes.FetchById(reward.mstCostumeId.Value);
          itemName.Add(mstCostume.Name);
          break;
      }
    }

    (ui as ItemListDetailWindow).Initialize(detailTransform, isButtomPivot, itemName.ToArray());
    return ui;
  }

}
