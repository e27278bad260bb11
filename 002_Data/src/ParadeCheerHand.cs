/*
 * Draggable hand cursor for the cheer mini-game. Finger gestures move it to the touch point and
 * report the ParadeCheerController under the finger to the callbacks given to Initialize. A touch
 * down reports a controller, found directly or through a ParadeCheerBonusChance, to onTouchDown. A
 * drag reports controllers on each update to onDrag, with start and end signalled separately, and
 * the icon is opaque while pressed and half transparent after release.
 */
using System;
using UnityEngine;

public class ParadeCheerHand : UIDragDropItem {
  /// <summary>
  /// Animator bool parameter toggled on press and release.
  /// </summary>
  const string pressFlag = "pressing";

  [SerializeField]
  UISprite icon;

  [SerializeField]
  GameObject recognizer;

  BoxCollider handCollider;
  Animator animator;

  Action onDragStart;
  Action<ParadeCheerController> onDrag;
  Action onDragRelease;
  Action<ParadeCheerController> onTouchDown;

  protected override void Awake() {
    base.Awake();
    handCollider = GetComponent<BoxCollider>();
    animator = GetComponent<Animator>();
  }

  public void Initialize(Action onDragStart,
                         Action<ParadeCheerController> onDrag,
                         Action onDragRelease,
                         Action<ParadeCheerController> onTouchDown) {
    this.onDragStart = onDragStart;
    this.onDrag = onDrag;
    this.onDragRelease = onDragRelease;
    this.onTouchDown = onTouchDown;

    // The gesture recognizer object stays off until a drag-drop starts.
    recognizer.SetActive(false);
  }

  protected override void OnPress(bool isPressed) {
    base.OnPress(isPressed);
    animator.SetBool(pressFlag, true);
  }

  protected override void OnDragDropStart() {
    base.OnDragDropStart();
    recognizer.SetActive(true);
  }

  protected override void OnDragDropEnd() {
    base.OnDragDropEnd();
    // After the drop the hand's collider is switched off.
    handCollider.enabled = false;
  }

  void OnFingerGestureDown(FingerDownEvent fingerEvent) {
    UpdatePosition(fingerEvent.Position);
    SetAlpha(1f);
    animator.SetBool(pressFlag, true);

    // A bonus-chance object routes to its own controller; otherwise the selection itself must
    // carry a controller, and touches on anything else report nothing.
    if (fingerEvent.Selection != null) {
      ParadeCheerController cheerController = null;
      var bonusChance = fingerEvent.Selection.GetComponent<ParadeCheerBonusChance>();
      if (bonusChance != null) {
        cheerController = bonusChance.CheerController;
      } else {
        cheerController = fingerEvent.Selection.GetComponent<ParadeCheerController>();
      }

      if (cheerController != null) {
        onTouchDown(cheerController);
      }      
    }
  }

  void OnFingerGestureUp(FingerUpEvent fingerEvent) {
    SetAlpha(0.5f);
    animator.SetBool(pressFlag, false);
  }

  public void OnFingerGestureDrag(DragGesture gesture) {
    // Gestures without fingers carry no position and are skipped.
    if (gesture.Fingers.Count <= 0) {
      return;
    }

    var firstFinger = gesture.Fingers[0];

    switch (gesture.Phase) {
      case ContinuousGesturePhase.Started:
        onDragStart();
        break;
      case ContinuousGesturePhase.Updated:
        if (gesture.Selection != null) {
          ParadeCheerController cheerControll = gesture.Selection.GetComponent<ParadeCheerController>();
          if (cheerControll != null) {
            onDrag(cheerControll);
          }
        }
        UpdatePosition(firstFinger.Position);
        break;
      case ContinuousGesturePhase.Ended:
        onDragRelease();
        break;
    }
  }

  void SetAlpha(float a) {
    var color = icon.color;
    color.a = a;
    icon.color = color;
  }

  // 指位置を世界座標へ変換する
  void UpdatePosition(Vector3 fingerPosition) {
    var worldPosition = UICamera.mainCamera.ScreenToWorldPoint(fingerPosition);
    transform.position = worldPosition;
  }
}
