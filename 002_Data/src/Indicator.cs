using UnityEngine;

/// <summary>
/// On-screen arrow with a hint label that follows a UI element or a field object every frame.
/// </summary>
public class Indicator : BaseUI
{
  public enum Direction
  {
    Up,
    Down,
  }

  public enum Type
  {
    UI,
    FieldObject,
  }

  public enum LabelType
  {
    None,
    Tap,
    Drag,
    Move,
    Press,
  }

  /// <summary>
  /// Stack counts for IndicatorFactory.RemoveTo in the shop tutorial: the shop button hint lies
  /// under the tab hint (Panel), which lies under the item hint (Obj), under the field hint
  /// (Elements). RemoveTo(X) keeps only the hints below level X.
  /// </summary>
  public static class Depth
  {
    public const int Panel = 1;
    public const int Obj = 2;
    public const int Elements = 3;
  }

  [SerializeField] GameObject up;
  [SerializeField] GameObject down;
  [SerializeField] UILabel upLabel;
  [SerializeField] UILabel downLabel;

  public Direction direction;
  public Type type;
  public GameObject target;
  public Vector3 localOffset;
  private Vector3 fieldObjectOffset;

  public bool popOnDestroy;

  /// <summary>
  /// Initialize the specified direction, type and target.
  /// 方向, 種類, ターゲットを指定して初期化
  /// </summary>
  /// <param name="direction">Direction.</param>
  /// <param name="type">Type.</param>
  /// <param name="target">Target.</param>
  public void Initialize(Direction direction, Type type, LabelType labelType, GameObject target, Vector2? localOffset = null)
  {
    this.direction = direction;
    this.type = type;
    this.target = target;
    // Without an offset the serialized localOffset is kept.
    if (localOffset != null) {
      this.localOffset = (Vector2)localOffset;
    }
    // Reads target here, so target must be non-null at initialization.
    ApplyFOOffset();
    SetLabelText(labelType);
  }

  void Update()
  {
    // Once the target is destroyed the arrow stops following and stays at its last position.
    if (target == null) {
        enabled = false;
        return;
    }

    if (type == Type.UI) {
      FocusToUI();
    } else {
      FocusToFieldObject();
    }

    SetActiveDirection();
    SetActiveLable();
  }

  /// <summary>
  /// Sets the active direction.
  /// 矢印のアクティブを設定
  /// </summary>
  void SetActiveDirection()
  {
    if (direction == Direction.Up) {
        up.SetActive(true);
        down.SetActive(false);
    } else {
        up.SetActive(false);
        down.SetActive(true);
    }
  }

  /// <summary>
  /// Sets the active lable.
  /// ラベルのアクティブを設定
  /// </summary>
  void SetActiveLable()
  {
    bool isUp = (direction == Direction.Up);
    upLabel.gameObject.SetActive(isUp);
    downLabel.gameObject.SetActive(!isUp);
  }

  /// <summary>
  /// Focuses to user interface.
  /// ターゲット(UI)に追従
  /// </summary>
  void FocusToUI()
  {
    this.transform.position = target.transform.position;
    // The offset is added in local space after snapping to the target's world position.
    this.transform.localPosition += localOffset;
  }

  /// <summary>
  /// Focuses to field object.
  /// ターゲット(FieldObject)に追従
  /// </summary>
  void FocusToFieldObject()
  {
    // Projects through the in-game camera to screen space, then back through the UI camera; z is
    // cleared so the arrow sits on the UI plane.
    Vector3 position = IngameCamera.Instance.Camera.WorldToScreenPoint(target.transform.position + fieldObjectOffset);
    position = UICamera.mainCamera.ScreenToWorldPoint(position);
    position.z = 0;
    this.transform.position = position;
    this.transform.localPosition += localOffset;
  }

  void OnDestroy()
  {
    // 破壊時のナビゲーションからの削除処理
    if(popOnDestroy && (navigation != null)) {
      if(navigation.TopUI == this) {
        navigation.PopUI(animation: true);
      } else {
        navigation.RemoveUI(this);
      }
    }
  }

  public void SetLabelText(LabelType labelType = LabelType.None)
  {
    // LabelType.None leaves both labels empty.
    string labeltext = string.Empty;

    switch (labelType) {
      case LabelType.Tap:
        labeltext = Localization.Get("Tutorial.Indicator.Tap");
        break;
      case LabelType.Drag:
        labeltext = Localization.Get("Tutorial.Indicator.Drag");
        break;
      case LabelType.Move:
        labeltext = Localization.Get("Tutorial.Indicator.Move");
        break;
      case LabelType.Press:
        labeltext = Localization.Get("Tutorial.Indicator.Press");
        break;
    }

    upLabel.text = labeltext;
    downLabel.text = labeltext;
  }

  [ContextMenu("Apply")]
  void ApplyFOOffset()
  {
    FieldObject fieldObject = target.GetComponent<FieldObject>();
    fieldObjectOffset = fieldObject != null ? fieldObject.IndicatorPosition() : Vector3.zero;
  }
}
