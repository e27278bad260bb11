/*
 * Shows an item's icon and amount and opens a detail tooltip while the item is pressed. In Press
 * mode the tooltip opens on press. In LongPress mode a UILongPress component fires the interval
 * callback after 0.3 seconds, and a drag in progress suppresses it; Awake adds that component if
 * it is missing. Releasing or dragging closes the tooltip. Ability and skill items get a parameter
 * detail UI and other items the plain item detail. The tooltip is anchored above or below the item
 * depending on its screen position and drawn over the parent UI.
 */
using UnityEngine;
using System;
using Model;

public class InventoryItem : MonoBehaviour
{
  [SerializeField]
  private UI2DSprite icon;
  [SerializeField]
  private UILabel amountLabel;
  [SerializeField]
  private Transform top;
  [SerializeField]
  private Transform bottom;
  [SerializeField]
  private bool dontOpenDetailOnPress = false;
  [SerializeField]
  private PressEventType pressEventType = PressEventType.Press;

  private ItemModel item;

  private bool dragging;
  private BaseUI detailUI;
  private BaseUI detailRootUI;

  public ItemModel Item { get { return item; } }
  public Vector3 Offset { get; set; }
  public Transform TipsTarget { get; set; }

  private void Awake()
  {
    if (pressEventType == PressEventType.LongPress)
    {
      UILongPress lp = GetComponent<UILongPress>();

      if (lp == null)
      {
        lp = gameObject.AddComponent<UILongPress>();
        lp.sendEventOnPress = false;
        lp.duration = 0.3f; // emulate OnPress event if press duration is >= longpress duration 
        lp.interval = Single.MaxValue;  // do not emulate OnPress at regular intervals
      }
    }
  }

  public void Initialize(ItemModel item)
  {
    this.icon.sprite2D = null;
    this.item = item;
    // The sprite is cleared before the new one is requested, so the previous item's icon isn't
    // shown while it loads.
    UpdateAmount();
    UpdateView();
  }

  public void SetColor(Color color)
  {
    icon.color = color;

    if (amountLabel != null) { amountLabel.color = color; }
  }

  /// <summary>
  /// アイコン画像を非表示にし、ロングプレスによる詳細情報の表示機能を無効にする.
  /// </summary>
  public void SetEnable(bool enabled)
  {
    icon.gameObject.SetActive(enabled);
    amountLabel.gameObject.SetActive(enabled);

    // Disabling the component also stops tooltips, because OpenDetailUI returns early when
    // this.enabled is false.
    this.enabled = enabled;
  }

  private void UpdateView()
  {
    if (item == null) { return; }

    if (this != null)
    {
      SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(item.Mst.ImagePath, s =>
          {
            this.icon.sprite2D = s;
          });
    }
  }

  public void UpdateAmount()
  {
    if (amountLabel == null) { return; }

    amountLabel.text = this.item != null
      ? this.item.amount.ToString()
      : "0";
  }

  public void SetAmountLabelText(string labelText)
  {
    if (this.amountLabel != null) { this.amountLabel.text = labelText; }
  }

  /// <summary>
  /// 個数表示(アイテムの残り数など)のラベルのテキストを、色付きのテキストに変更する
  /// </summary>
  /// <param name="labelText">テキスト</param>
  /// <param name="color">テキストの色</param>
  public void SetAmountLabelText(string labelText, Color color)
  {
    if (this.amountLabel != null)
    {
      // ラベル表示の色変更ができないのでデフォルトの色をセット
      amountLabel.color = UnityEngine.Color.white;

      var coloredLabelText = Util.GetColorBBCode(color) + labelText;
      SetAmountLabelText(coloredLabelText);
    }
  }

  /// <summary>
  /// Releasing the press clears the drag flag and closes the tooltip in both press modes.
  /// </summary>
  private void OnPress(bool isPress)
  {
    if (isPress)
    {
      if (pressEventType == PressEventType.Press)
        OpenDetailUI();
    }
    else
    {
      this.dragging = false;
      CloseDetailUI();
    }
  }

  private void OnDrag()
  {
    this.dragging = true;
    CloseDetailUI();
  }

  /// <summary>
  /// Called by UILongPress; ignored in Press mode and while a drag is under way.
  /// </summary>
  private void OnLongPressInterval(float pressedTime)
  {
    if (pressEventType != PressEventType.LongPress)
      return;

    if (dragging)
      return;

    OpenDetailUI();
  }

  /// <summary>
  /// アイテムの詳細UI開く.
  /// </summary>
  public void OpenDetailUI()
  {
    // 装備アイテムを除外するときのためのチェック
    if (dontOpenDetailOnPress)
    {
      return;
    }

    // すでに開いている時は何もしない
    if (detailUI != null) { return; }

    // 無効になってる場合は何もしない
    if (!this.enabled) { return; }

    // アイテムがない場合は何もしない
    if (item == null || item.Mst == null) { return; }

    if (detailRootUI == null)
    {
      // The parent BaseUI is looked up once and cached; the tooltip is added to it as a child.
      detailRootUI = GetComponentInParent<BaseUI>();
    }

    if (item.Mst.IsAbilityItem || item.Mst.IsSkillItem)
    {
      this.detailUI = SingletonBehaviour<UIManager>.Instance.GenerateUI<ParamUpItemDetailUI>("ParamUpItemDetailUI");
    }
    else
    {
       this.detailUI = SingletonBehaviour<UIManager>.Instance.GenerateUI<InventoryItemDetailUI>("InventoryItemDetailUI");
    }

    this.detailRootUI.AddChild(this.detailUI);

    Transform target = null;
    if (this.TipsTarget != null)
    {
      target = this.TipsTarget;
    }
    else
    {
      // Screen.height / 2 uses integer division. Example: on a 1080-high screen, a screen y of 300
      // is below 540 and picks top, while a y of 800 picks bottom.
      target = UIManager.WorldToScreenPoint(transform.position).y < Screen.height / 2 ? top : bottom;
    }

    if (item.Mst.IsAbilityItem || item.Mst.IsSkillItem)
    {
      (this.detailUI as ParamUpItemDetailUI).Initialize(item.Mst, target, this.Offset);
    }
    else
    {
      (this.detailUI as InventoryItemDetailUI).Initialize(item.Mst, target, this.Offset);
    }

    // One above the parent's maximum depth keeps the tooltip drawn over everything in that UI.
    this.detailUI.BaseDepth = this.detailRootUI.MaxDepth + 1;
    this.detailUI.Open();
  }

  public void CloseDetailUI()
  {
    if (this.detailUI != null) { this.detailUI.Close(); }
  }

  public enum PressEventType
  {
    Press,
    LongPress,
  }
}
