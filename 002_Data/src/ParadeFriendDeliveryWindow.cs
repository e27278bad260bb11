/*
 * Lists friend deliveries. Start shows a loading icon and fetches the summaries, then builds one
 * row per model and marks unread ones with the new icon. It calls Read on each model, and the
 * empty message appears when the grid has no rows.
 */
using UniPromise;
using UniRx;
using UnityEngine;

public class ParadeFriendDeliveryWindow : WindowUI {
  [SerializeField]
  GameObject tapIcon;
  
  [SerializeField]
  Prefab itemPrefab;

  [SerializeField]
  UIGrid grid;

  [SerializeField]
  GameObject loadingIconRoot;
  
  [SerializeField]
  UILabel emptyMessageLabel;

  void Start() {
    LoadingIcon.InstantiateTo(loadingIconRoot);
    ParadeNobleDeliverySummaryModel
      .FriendDeliveries()
      .Done(models => {
        Util.DeleteAllChildren(loadingIconRoot.transform);
        CreateItems(models);
    }).AddTo(this);
  }

  protected override void OnAppear() {
    base.OnAppear();
    tapIcon.SetActive(true);
  }

  void CreateItems(System.Collections.Generic.List<ParadeNobleDeliverySummaryModel> models) {
    foreach(var model in models) {
      var item = Util.InstantiateTo<ParadeFriendDeliveryItem>(grid.gameObject, itemPrefab);
      item.Initialize(model.Friend.Nickname, model.DeliveredAmount);

      // IsRead is checked before Read is called, so the icon shows the state at the time the
      // window opened.
      if(!model.IsRead) {
        item.ShowNewIcon();
      }

      model.Read();
    }

    grid.Reposition();

    // With no models no rows are created, so the localized empty message is shown.
    if(grid.GetChildList().Count == 0) {
      emptyMessageLabel.gameObject.SetActive(true);
      emptyMessageLabel.text = Localization.Get("ParadeReception.FriendDelivary.EmptyMessage");
    }
  }
}
