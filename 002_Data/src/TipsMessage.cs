using UnityEngine;

/// <summary>
/// Tooltip text box; the offset moves the main panel, not this object.
/// </summary>
public class TipsMessage : BaseUI
{
  [SerializeField] UILabel label;

  /// <summary>
  /// Initialize the specified message and offset.
  /// 表示文章とオフセットを指定して初期化
  /// </summary>
  /// <param name="message">Message.</param>
  /// <param name="offset">Offset.</param>
  public void Initialize(string message, Vector2 offset)
  {
    this.label.text = message;
    this.mainPanel.transform.localPosition = offset;
  }
}
