/*
 * Hosts the cheer mini-game. It wires the hand's callbacks and turns each positive cheer result
 * into a homing point icon flying from the cheered object to the point stack, then adds the points
 * to the stack. Bonus touch cheers use the bonus icon variant.
 */
using UnityEngine;

public class ParadeCheerPanel : BaseUI {
  [SerializeField]
  ParadeCheerHand hand;

  [SerializeField]
  ParadeCheerPointStack pointStack;

  [SerializeField]
  GameObject background;

  [SerializeField]
  GameObject infoLabel;

  public void Initialize() {
		hand.Initialize(OnDragStart, OnDrag, OnDragRelease, OnTouchDown);
		// The stack total starts at zero for each session.
		pointStack.Initialize(0);
	}
	
	void OnDrag(ParadeCheerController cheerController) {
		var point = cheerController.Cheer();
		// A result of zero or less creates no icon and adds nothing.
		if (point > 0) {
			BlowCheerPointIcon(cheerController, point);
		}
	}
  
  void OnDragStart() {
    background.SetActive(false);
    infoLabel.SetActive(false);
  }

  void OnDragRelease() {
    infoLabel.SetActive(true);
  }

  void OnTouchDown(ParadeCheerController cheerControl) {
    var point = cheerControl.BonusCheer();
    if (point > 0) {
      BlowCheerPointIcon(cheerControl, point, true);
    }
  }
	
	void BlowCheerPointIcon(ParadeCheerController cheerController, int point, bool bonus = false) {
		pointStack.Show();

		//カメラのワールド座標から画面座標の取得
		Vector3 screenPos = IngameCamera.Instance.Camera.WorldToScreenPoint(cheerController.transform.position);

		//画面座標からUIカメラ座標へ変換
		screenPos = UICamera.mainCamera.ScreenToWorldPoint(screenPos);

    if (bonus) {
      IconLauncher.Instance.CreateHomingParadeBonusCheerPointIcon(screenPos, pointStack.transform, point);
    } else {
      IconLauncher.Instance.CreateHomingParadeCheerPointIcon(screenPos, pointStack.transform, point);
    }
    
		pointStack.AddPoint(point);
	}

  /// <summary>
  /// Closable only once the point stack has hidden itself.
  /// </summary>
  public bool IsClosable() {
    return pointStack.IsClosable();
  }

  /// <summary>
  /// Dragging is stopped before the base close runs.
  /// </summary>
  public override void Close(bool animation) {
    hand.StopDragging(null);
    base.Close(animation);
  }
}
