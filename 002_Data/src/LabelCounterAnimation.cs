/*
 * Animates a UILabel's integer text toward a target value, moving a tenth of the remaining
 * distance each frame. StartCounterAnimation parses the label's current text as the start, and
 * Update then steps the cached value and rewrites the label until the target is reached or passed.
 * At that point the label snaps to the target exactly. The cached value is kept apart from the
 * label, so the count never re-reads the text mid-animation.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ラベルのカウント部分アニメーションコンポーネント
/// </summary>
[RequireComponent(typeof(UILabel))]
public class LabelCounterAnimation : MonoBehaviour
{
  private UILabel label;
  private bool updateOnFlag = false;
  private int desiredValue = 0;

  /// <summary>
  /// アップデートで変更した後の値を取っておく。ラベルのロードなどで処理落ちした際に影響が少なくすむように。
  /// また、数字の取得をラベルからにしない意図もある。Textにコンマがついていた際の処理が面倒になるため。
  /// </summary>
  private int labelTextValue = 0;

  private int TextValue
  {
    get
    {
      return labelTextValue;
    }
    set
    {
      labelTextValue = value;
      label.text = labelTextValue.ToString();
    }
  }

  private int DesiredValue
  {
    get
    {
      return desiredValue;
    }
    set
    {
      desiredValue = value;
    }
  }

  /// <summary>
  /// カウントアニメーションを開始する
  /// </summary>
  /// <param name="desiredValue"></param>
  public void StartCounterAnimation(int desiredValue)
  {
    LinkLabel();
    // The label must hold plain integer text here, because int.Parse throws on text such as a
    // comma-separated number.
    labelTextValue = int.Parse(label.text);
    updateOnFlag = true;
    DesiredValue = desiredValue;
  }

  private void Awake()
  {
    LinkLabel();
  }

  private void Update()
  {
    if (!updateOnFlag)
    {
      return;
    }

    int step = CalculateValue();
    TextValue += step;

    // The end check follows the step's sign, so counting up stops at or above the target and
    // counting down at or below it.
    if (step > 0)
    {
      if (TextValue >= DesiredValue)
      {
        EndCounter();
      }
    }
    else
    {
      if (TextValue <= DesiredValue)
      {
        EndCounter();
      }
    }
  }

  /// <summary>
  /// アニメーション速度を算出する
  /// </summary>
  /// <returns>The value.</returns>
  int CalculateValue()
  {
    // 最低でも1ステップは進む設定。距離が小さければ小さいほど小さな値が追加され1になる
    int step = (DesiredValue - TextValue) / 10;
    // Integer division truncates toward zero, so within 9 of the target the step is 0 and becomes
    // ±1. For example, from 0 to 100 the label shows 10, 19, 27 and so on.
    if (step == 0)
    {
      step = (DesiredValue <= TextValue) ? -1 : 1;
    }
    return step;
  }

  /// <summary>
  /// ラベルをリンクさせて保険を立てておく
  /// </summary>
  /// <returns><c>true</c>, if label was linked, <c>false</c> otherwise.</returns>
  bool LinkLabel()
  {
    if (label != null)
    {
      return true;
    }

    label = GetComponent<UILabel>();

    if (label == null)
    {
      Debug.LogWarning("LabelCounterAnimation not Found UILabel!");
      // Removes this component when the GameObject has no UILabel, which ends its Update calls.
      Destroy(this);
      return false;
    }

    return true;
  }

  /// <summary>
  /// カウントを終了する
  /// </summary>
  private void EndCounter()
  {
    updateOnFlag = false;
    TextValue = DesiredValue;
  }
}
