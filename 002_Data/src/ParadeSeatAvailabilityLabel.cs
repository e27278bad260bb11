/*
 * Shows member and available counts through the Common.Avatar.Number localized format or, when
 * showCommonNumber is false, as bare numbers.
 */
using UnityEngine;

public class ParadeSeatAvailabilityLabel : MonoBehaviour {
  [SerializeField]
  UILabel membersLabel;

  [SerializeField]
  UILabel availableLabel;

  public void Initialize(int membersCount,
                         int availableCount,
                         bool showCommonNumber = true) {
    if (showCommonNumber) {
      membersLabel.text = Localization.Format(
        "Common.Avatar.Number", membersCount);
      availableLabel.text = Localization.Format(
        "Common.Avatar.Number", availableCount);
    }
    else {
      membersLabel.text = membersCount.ToString();
      availableLabel.text = availableCount.ToString();
    }
  }

}
