/*
 * Shows which key and direction a ParadeMemberComparer sorts by. A charm key shows the charm view;
 * any other key shows the fulfillment view with a noble face and sub key text. Exactly one of the
 * ascending and descending icons is visible.
 */
using UnityEngine;

public class ParadeMemberComparerLabel : MonoBehaviour {
  [SerializeField]
  GameObject fulfillmentView;
  [SerializeField]
  GameObject charmView;
  [SerializeField]
  ParadeFaceIcon faceIcon;
  [SerializeField]
  UILabel subKeyLabel;
  [SerializeField]
  GameObject ascendingIcon;
  [SerializeField]
  GameObject descendingIcon;

  public void Initialize(ParadeMemberComparer comparer) {
    if (comparer.IsCharmKey) {
      charmView.SetActive(true);
      fulfillmentView.SetActive(false);
    } else {
      charmView.SetActive(false);
      fulfillmentView.SetActive(true);
      faceIcon.Initialize(ParadeComparerDecorator.NobleType(comparer));
      subKeyLabel.text = ParadeComparerDecorator.SubKey(comparer);
    }

    if (comparer.IsAsc) {
      ascendingIcon.SetActive(true);
      descendingIcon.SetActive(false);

    } else {
      ascendingIcon.SetActive(false);
      descendingIcon.SetActive(true);
    }
  }
}
