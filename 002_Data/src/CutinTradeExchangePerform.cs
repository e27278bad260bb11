/*
 * Plays the exchange cut-in: the selected containers appear one by one on one side and the city's
 * product on the other. After every element's animation ends, the window closes.
 * InitializeExchange and InitializeCharge differ only in the label text and whether the fuel icon
 * shows, and both pass to Initialize. That method spawns the product at once, lets a coroutine
 * spawn containers at the set interval, and counts completion signals.
 */
using System;
using UnityEngine;
using UniRx;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class CutinTradeExchangePerform : CutinWindowBase {
  [SerializeField] private TradeCityIcon cityFlagIcon;
  [SerializeField] private UILabel cityNameLabel;
  [SerializeField] private UILabel exchangeLabel;
  [SerializeField] private GameObject fuelIcon;

  [SerializeField] private Prefab itemPrefab;

  [SerializeField] private Transform cityRoot;
  [SerializeField] private Transform containerRoot;

  [SerializeField] private float interval;

  /// <summary>
  /// Receives one signal from each spawned element when its animation ends.
  /// </summary>
  Subject<UniRx.Unit> endAnimStream;

  IObservable<Unit> EndAnimObserver {
    get {
      return endAnimStream.AsObservable();
    }
  }

  public void InitializeExchange(
    Model.MstCity mstCity, 
    List<TradeShipProductContainerModel> selectedContainers, 
    Model.MstCityProduct exchangeProducts, 
    int amount) {
    exchangeLabel.text = Localization.Get("TradeShip.Exchange.Cutin.Target");
    fuelIcon.SetActive(false);

    Initialize(mstCity, selectedContainers, exchangeProducts, amount);
  }

  public void InitializeCharge(
    Model.MstCity mstCity, 
    List<TradeShipProductContainerModel> selectedContainers, 
    Model.MstCityProduct exchangeProducts, 
    int amount) {
    exchangeLabel.text = Localization.Get("TradeShip.Exchange.Charge.Cutin.Target");
    fuelIcon.SetActive(true);

    Initialize(mstCity, selectedContainers, exchangeProducts, amount);
  }

  void Initialize(
    Model.MstCity mstCity, 
    List<TradeShipProductContainerModel> selectedContainers, 
    Model.MstCityProduct exchangeProducts, 
    int amount) {
    ReceiveSettings(CutinType.ExchangePerform);
    cityFlagIcon.MstCity = mstCity;
    cityNameLabel.text = mstCity.Name;

    // A null list is treated as empty, so only the product element runs and a single signal closes
    // the window.
    if (selectedContainers == null) {
      selectedContainers = new List<TradeShipProductContainerModel>();
    }

    // Emits indices 0 to Count-1, with the first one right away and each later one after interval
    // seconds. Each index spawns that container's element.
    Observable.FromCoroutine<int>(observer => PerformAnimation(observer, interval, selectedContainers.Count))
      .Subscribe(count => {
        RunExchangeElement(selectedContainers[count].ImagePath, false);
      })
      .AddTo(this);

    RunExchangeElement(exchangeProducts.ImagePath, true, amount);

    // Elements report completion only after their animation reaches its end on a later frame, so
    // the stream exists before any EndAnim call.
    endAnimStream = new Subject<Unit>();
    // One signal per container plus one for the product. For example, 3 containers means Close
    // runs after the fourth signal.
    var runCount = selectedContainers.Count + 1;
    endAnimStream.Buffer(runCount).First().Subscribe(_ => {
      Close();
    }).AddTo(this);
  }

  IEnumerator PerformAnimation(IObserver<int> observer, float interval, int repeatCount) {
    var waitTime = new WaitForSeconds(interval);

    for (var runCount = 0; repeatCount > runCount; runCount++) {
      observer.OnNext(runCount);
      yield return waitTime;
    }

    observer.OnCompleted();
  }

  /// <summary>
  /// Product elements go under cityRoot and show amount. Container elements go under containerRoot
  /// and ignore amount.
  /// </summary>
  void RunExchangeElement(string imagePath, bool isCityProduct, int amount = 0) {
    var root = isCityProduct ? cityRoot : containerRoot;
    var item = itemPrefab.InstantiateTo<TradeExchangePerformElement>(root);
    item.Initialize(EndAnim, isCityProduct, imagePath, amount);
  }

  void EndAnim() {
    endAnimStream.OnNext(new Unit());
  }
}
