/*
 * Lists the avatars whose abilities changed during the current voyage, each with its summed gains.
 * Initialize gathers avatar IDs from the voyage events, sets up the recycled scroll view and fills
 * the first rows. InitForItemAtIndex refills rows as they scroll. Both use InitializeViewItem,
 * which looks up the avatar and totals its gains across all events.
 */
using System.Collections.Generic;
using System.Linq;

using UniRx;
using UnityEngine;
using Model;

public class TradeAbilityUpAvatarListWindow : WindowUI {

  [SerializeField]
  Prefab itemPrefab;

  [SerializeField]
  UIMultiColumnRollScrollView scrollView;

  [SerializeField]
  UIGrid grid;

  [SerializeField]
  UIScrollBar scrollBar;

  TradeShipModel tradeShip;
  List<int> avatarIds;

  public void Initialize() {
    tradeShip = Game.User.TradeShip;
    avatarIds = new List<int>();

    var events = tradeShip.Voyage.VoyageEvents;
    // IDs already collected from earlier events are skipped, so the list keeps the order in which
    // avatars first appear.
    events.ForEach(e => {
      var d = e.AvatarAbilityDiffModels
        .Where(d1 => !avatarIds.Contains(d1.AvatarId))
        .Select(d2 => d2.AvatarId).ToArray();

      if (d != null) {
        avatarIds.AddRange(d);
      }
    });

    // A blank object is passed as the template, then destroyed once the scroll view has created
    // its rows.
    var item = new GameObject();
    var parentAvatarItems = scrollView.Initialize(avatarIds.Count, item, 12);
    Destroy(item);

    // Only as many rows as both IDs and created rows allow are filled now. The rest are handled by
    // onUpdateItem.
    for (int index = 0; index < Mathf.Min(avatarIds.Count, parentAvatarItems.Count); index++) {
      var id = avatarIds[index];
      var itemController = itemPrefab.InstantiateTo<TradeAbilityUpAvatarItem>(parentAvatarItems[index].transform);
      InitializeViewItem(itemController, id);
    }

    grid.repositionNow = true;
    grid.Reposition();
    scrollView.ResetPosition();
    scrollBar.value = 0f;
    scrollView.onUpdateItem = InitForItemAtIndex;
  }

  void InitializeViewItem(TradeAbilityUpAvatarItem item, int id) {
    var avatar = tradeShip.AvatarContainers
     .Where(a => a.AvatarId == id)
     .Select(a => a.Avatar).FirstOrDefault();

    var events = tradeShip.Voyage.VoyageEvents;
    // Example: +2 charm in one event and +3 in another shows "+5".
    var charm = events.Sum(e => {
      return e.AvatarAbilityDiffModels.Where(d => d.AvatarId == id).Sum(a => a.Charm);
    });
    var intelligence = events.Sum(e => {
      return e.AvatarAbilityDiffModels.Where(d => d.AvatarId == id).Sum(a => a.Intelligence);
    });
    var vitality = events.Sum(e => {
      return e.AvatarAbilityDiffModels.Where(d => d.AvatarId == id).Sum(a => a.Vitality);
    });

    // Prefixes the object name with the zero-padded ID, for example ID 7 gives "0007_".
    item.gameObject.name = string.Format("{0:0000}_{1}", id, item.gameObject.name);
    // Rows for IDs with no matching avatar container stay hidden and are not filled.
    item.gameObject.SetActive(avatar != null);
    if (avatar == null) {
      return;
    }
    item.Initialize(avatar, vitality, intelligence, charm);
  }

  /// <summary>
  /// index is the data position of the first transform. Rows past the last ID, or without an item
  /// component, are hidden.
  /// </summary>
  void InitForItemAtIndex(int index, List<Transform> transforms) {
    for (int i = 0; i < transforms.Count; i++) {
      var idx = index + i;
      var itemController = transforms[i].GetComponentsInChildren<TradeAbilityUpAvatarItem>(true);

      if (idx < avatarIds.Count && itemController.Length > 0) {
        transforms[i].gameObject.SetActive(true);
        InitializeViewItem(itemController[0], avatarIds[idx]);
      } else {
        transforms[i].gameObject.SetActive(false);
      }
    }
  }
}
