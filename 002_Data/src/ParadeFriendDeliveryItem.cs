/*
 * One row of the friend delivery list: the friend's name, a localized delivered amount and a new
 * marker.
 */
using UnityEngine;

public class ParadeFriendDeliveryItem : MonoBehaviour {
  [SerializeField]
  UILabel friendNameLabel;
  [SerializeField]
  UILabel amountLabel;
  [SerializeField]
  GameObject newIcon;

  public void Initialize(string name, int amount) {
    friendNameLabel.text = name;
    amountLabel.text = Localization.Format("ParadeReception.FriendDelivaryAmount", amount.ToString());
  }

  public void ShowNewIcon() {
    newIcon.SetActive(true);
  }
}
