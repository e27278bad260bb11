/*
 * Fills one row of the ability-up list with the avatar's name, age and gender icon, and its stat
 * gains formatted as "+n". A freshly created avatar panel is placed under uiAvatarPos.
 */
using UniRx;
using UnityEngine;


public class TradeAbilityUpAvatarItem : MonoBehaviour {

  [SerializeField]
  UILabel nameLabel;

  [SerializeField]
  UILabel ageLabel;

  [SerializeField]
  GameObject maleIcon;

  [SerializeField]
  GameObject femaleIcon;

  [SerializeField]
  Prefab uiAvatarPrefab;

  [SerializeField]
  GameObject uiAvatarPos;

  [SerializeField]
  UILabel vitaliryLabel;

  [SerializeField]
  UILabel intelligenceLabel;

  [SerializeField]
  UILabel charmLabel;

  AvatarModel avatar;

  public void Initialize(AvatarModel avatarModel, int vaitality, int intelligence, int charm) {
    avatar = avatarModel;
    nameLabel.text = avatar.name;
    ageLabel.text = AvatarDecorator.AgeText(avatar, true);
    maleIcon.SetActive(avatar.IsMale);
    femaleIcon.SetActive(avatar.IsFemale);

    // Rows are reused by the scrolling list, so the old panel is removed first. Without this,
    // panels would pile up in one row.
    Util.DeleteAllChildren(uiAvatarPos.transform);
    vitaliryLabel.text = string.Format("+{0}", vaitality);
    intelligenceLabel.text = string.Format("+{0}", intelligence);
    charmLabel.text = string.Format("+{0}", charm);

    var item = Util.InstantiateTo<AvatarPanel>(uiAvatarPos, uiAvatarPrefab);
    item.Initialize(avatar);
  }
}
