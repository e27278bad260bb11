/*
 * Shows an inventory's fill as a count/capacity label and slider. SetValue sets the shown and
 * target values at once, without animation. SetTarget only records new values, which UpdateView
 * then applies, animating the slider unless nothing has been shown yet. A zero capacity logs a
 * warning and leaves the display unchanged.
 */
using UnityEngine;
using Model;

public class InventoryNavigationBar : UITitleNavigationBar
{
  [SerializeField]
  private UILabel countLabel;
  [SerializeField]
  private SliderAnimation slider;

  [SerializeField]
  private Effect expandEffect;
  [SerializeField]
  private Animator expandAnimator;

  private int currentCount;
  private int currentCapacity;
  private int targetCount;
  private int targetCapacity;

  public void SetValue(int count, int capacity)
  {
    if (capacity == 0)
    {
      Debug.LogWarning("[Inventory] capacity is 0.");
      return;
    }
    this.currentCount = targetCount = count;
    this.currentCapacity = targetCapacity = capacity;
    // Example: count 30 and capacity 120 give a ratio of 0.25 and the label 30/120.
    float ratio = (float)currentCount / (float)currentCapacity;
    slider.SetValue(ratio);
    countLabel.text = string.Format("{0}/{1}", currentCount, currentCapacity);
  }

  public void SetTarget(int count, int capacity)
  {
    this.targetCount = count;
    this.targetCapacity = capacity;
  }

  public override void UpdateView()
  {
    base.UpdateView();
    if (targetCapacity == 0)
    {
      Debug.LogWarning("[Inventory] targetCapacity is 0.");
      return;
    }
    float ratio = (float)targetCount / (float)targetCapacity;
    if (currentCapacity <= 0)
    {
      // 今まで表示してなかったらアニメーションさせずにセットする.
      slider.SetValue(ratio);
    }
    else
    {
      slider.MoveToTarget(ratio);
    }
    countLabel.text = string.Format("{0}/{1}",targetCount,targetCapacity);
    this.currentCount = targetCount;
    this.currentCapacity = targetCapacity;
  }

  public void ShowExpandEffect()
  {
    if (expandEffect != null)
    {
      expandEffect.Show();
    }
    if (expandAnimator != null)
    {
      ResetAnimator(expandAnimator);
      expandAnimator.enabled = true;
    }
  }

  /// <summary>
  /// Animatorをリセットする
  /// </summary>
  private void ResetAnimator(Animator animator)
  {
    if (animator == null) { return; }
    var controller = animator.runtimeAnimatorController;
    // Removing the controller and assigning it back resets the animator's state, so enabling it
    // again replays the expand animation from the start.
    animator.runtimeAnimatorController = null;
    animator.runtimeAnimatorController = controller;
    animator.enabled = false;
  }
}
