/*
 * View side of the assignment screen. It exposes its buttons and labels, forwards clicks to the
 * optional OnDecide, OnSort and OnOb delegates, and fills a recycled scroll list. The summary area
 * shows either a member count label or a seat availability label. Whichever summary initializer
 * ran last decides how UpdateCurrentAvatarCount renders, and it must run before that method so
 * maxAvailableAvatarCount is set.
 */
using System;
using UnityEngine;

public class ParadeAssignView : NavigationUI {
  [SerializeField]
  ParadeMemberLabel memberLabel;
  [SerializeField]
  ParadeSeatAvailabilityLabel availabilityLabel;
  [SerializeField]
	UIRollScrollView scrollView;
  [SerializeField]
	Prefab assignItemPrefab;
  [SerializeField]
	UIButton decideButton;
  [SerializeField]
	UIButton obButton;
  [SerializeField]
  ParadeUserLabel friendUserLabel;
  [SerializeField]
	Transform loadingIconRoot;
  [SerializeField]
	GameObject nothingLabel;
  [SerializeField]
  ParadeFaceIcon currentNobleIcon;
  [SerializeField]
  UITable summaryTable;

  [SerializeField]
  ParadeMemberComparerLabel comparerLabel;

  public System.Action OnDecide;
  public System.Action OnSort;
  public System.Action OnOb;

  /// <summary>
  /// Set by either summary initializer and used to derive the unavailable seat count.
  /// </summary>
  int maxAvailableAvatarCount;

  public UIButton DecideButton {
		get {
			return decideButton;
		}
  }

  public UIButton ObButton {
    get {
      return obButton;
    }
  }

  public ParadeUserLabel FriendUserLabel {
    get {
      return friendUserLabel;
    }
  }

  public ParadeMemberComparerLabel ComparerLabel {
    get {
      return comparerLabel;
    }
  }

  public ParadeFaceIcon CurrentNobleIcon {
		get {
			return currentNobleIcon;
		}
	}

  public UIRollScrollView ScrollView {
		get {
      return scrollView;
		}
	}

  LoadingIcon loadingIcon;
  /// <summary>
  /// True creates one loading icon under loadingIconRoot if none exists; false destroys it;
  /// repeating the same value does nothing.
  /// </summary>
  public bool Loading {
    set {
      if (value) {
        if (loadingIcon == null) {
          loadingIcon = LoadingIcon.InstantiateTo(loadingIconRoot.gameObject);
        }
      } else {
        if (loadingIcon != null) {
          loadingIcon.Destroy();
          loadingIcon = null;
        }
      }
    }
  }

  public bool Nothing {
    set {
      nothingLabel.SetActive(value);
    }
  }

  /// <summary>
  /// Clicks with no assigned handler are ignored.
  /// </summary>
  public void OnDecideButtonClick() {
    if (OnDecide != null) {
      OnDecide();
    }
  }

  public void OnSortButtonClick() {
    if (OnSort != null) {
      OnSort();
    }
  }

  public void OnObButtonClick() {
    if (OnOb != null) {
      OnOb();
    }
  }

  public void InitializeSummaryAsMember(bool isMandatory,
                                        int currentCount,
                                        int maxAvailableAvatarCount) {
    memberLabel.gameObject.SetActive(true);
    availabilityLabel.gameObject.SetActive(false);
    // The table is repositioned after toggling so its layout reflects whichever label is now
    // visible.
    summaryTable.Reposition();

    this.maxAvailableAvatarCount = maxAvailableAvatarCount;
    memberLabel.Initialize(isMandatory, currentCount, maxAvailableAvatarCount);
    
  }

  public void InitializeSummaryAsSeatAvailability(int currentCount,
                                                  int maxAvailableAvatarCount) {
    memberLabel.gameObject.SetActive(false);
    availabilityLabel.gameObject.SetActive(true);
    summaryTable.Reposition();

    this.maxAvailableAvatarCount = maxAvailableAvatarCount;
    UpdateCurrentAvatarCount(currentCount);
  }

  public void UpdateCurrentAvatarCount(int currentCount) {
    // The active label selects the mode; in seat mode, for example, max 10 with current 7 shows 7
    // members and 3 unavailable.
    if(memberLabel.gameObject.activeSelf) {
      memberLabel.SetCurrent(currentCount);
    }
    else {
      var unavailable = maxAvailableAvatarCount - currentCount;
      availabilityLabel.Initialize(currentCount, unavailable);
    }
  }

	public void InitializeScrollView(int availableCount, System.Action<int, ParadeAssignItem> initForItemAtIndex) {
    // Items are created with 8 passed as the pool size and each is filled now; onUpdateItem
    // refills a recycled item whenever it moves to a new index, so initForItemAtIndex must accept
    // any index below availableCount.
    var items = scrollView.Initialize(availableCount, assignItemPrefab.gameObject, 8);
    for (int i = 0; i < items.Count; i++) {
      var item = items[i];
      var paradeItem = item.GetComponent<ParadeAssignItem>();
      initForItemAtIndex(i, paradeItem);
    }
    scrollView.onUpdateItem = (index, obj) => {
      var paradeItem = obj.GetComponent<ParadeAssignItem>();
      initForItemAtIndex(index, paradeItem);
    };
  }
}
