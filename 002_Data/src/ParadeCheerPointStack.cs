/*
 * Running total of cheer points that appears on each Show and hides itself two seconds after the
 * most recent Show.
 */
using System;
using UniRx;
using UnityEngine;

public class ParadeCheerPointStack : MonoBehaviour {
  [SerializeField]
  UILabel pointLabel;

  [SerializeField]
  LabelCounterAnimation pointLabelAnimation;

  int currentPoint;

  IDisposable hideDisposable;

  public void Initialize(int point) {
    currentPoint = point;
    pointLabel.text = currentPoint.ToString();
  }

  public void AddPoint(int point) {
    currentPoint += point;
    UpdatePointLabelWithAnimation();
  }

  public void Show() {
    // Disposing the pending hide restarts the two-second window, so repeated cheering keeps the
    // stack visible.
    if (hideDisposable != null) {
      hideDisposable.Dispose();
    }

    gameObject.SetActive(true);
    hideDisposable = Observable.ReturnUnit().Delay(TimeSpan.FromSeconds(2.0f)).Subscribe(_ => Hide()).AddTo(gameObject);
  }

  /// <summary>
  /// Active means recent points are still on screen.
  /// </summary>
  public bool IsClosable() {
    return !gameObject.activeSelf;
  }

  void Hide() {
    gameObject.SetActive(false);
  }

  void UpdatePointLabelWithAnimation() {
    pointLabelAnimation.StartCounterAnimation(currentPoint);
  }
}
