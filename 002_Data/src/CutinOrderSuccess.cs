/*
 * Shows the cut-in for a completed city order. It fills the received-city, destination-city and
 * title icons and labels, the before-and-after trust percentages and the reward and compensation
 * money, then plays the friendship part. Initialize runs UpdateView as a coroutine and sets
 * disableHalftoneClose for as long as it runs. If the city had a higher friendship level left
 * before the order, the gain is animated, and level-up and ocean-route sequences are queued when
 * the level changed. Otherwise the plus label is hidden and rank points are awarded.
 */
using UnityEngine;
using UniRx;
using System;
using System.Linq;
using Model;
using System.Collections.Generic;
using System.Collections;

public class CutinOrderSuccess : CutinWindowBase {
  [SerializeField] private Animator cutinOrderAnimator;

  [SerializeField] private TradeCityIcon receivedCityIcon;
  [SerializeField] private UILabel receivedCityNameLabel;
  [SerializeField] private TradeCityIcon destinationCityIcon;
  [SerializeField] private UILabel destinationCityNameLabel;
  [SerializeField] private TradeCityIcon titleReceivedCityIcon;
  [SerializeField] private UILabel titleReceivedCityNameLabel;
  [SerializeField] private GameObject friendshipUpEffect;
  [SerializeField] private UILabel friendshipPlusLabel;
  [SerializeField] private TradeCityFriendshipView friendshipView;
  [SerializeField] private UILabel currentTrustLabel;
  [SerializeField] private UILabel addTrustLabel;
  [SerializeField] private UILabel rewardMoneyLabel;
  [SerializeField] private UILabel compensationMoneyLabel;

  public void Initialize(TradeShipCityOrderModel cityOrder, TradeShipCityModel oldReceivedCity) {
    ReceiveSettings(CutinType.CityOrderSuccess);
    // FromCoroutine emits once, when UpdateView finishes, so the second Do clears the flag only
    // after the whole view sequence has run. AddTo ties the subscription to this component.
    Observable.ReturnUnit()
      .Do(_ => disableHalftoneClose = true)
      .SelectMany(_ => Observable.FromCoroutine(t => UpdateView(t, cityOrder, oldReceivedCity)))
      .Do(_ => disableHalftoneClose = false)
      .Subscribe()
      .AddTo(this);
  }

  /// <summary>
  /// The token only bounds the final wait on the friendship animation. The earlier steps wait
  /// through WaitAnimation.
  /// </summary>
  IEnumerator UpdateView(CancellationToken token, TradeShipCityOrderModel cityOrder, TradeShipCityModel oldReceivedCity) {
    var receivedCity = cityOrder.ReceivedCity;
    var destinationCity = cityOrder.MstCityOrder.DestinationMstCity;
    var mstOrderSheet = cityOrder.MstCityOrder.MstCityOrderSheet;

    receivedCityIcon.MstCity = receivedCity.MstCity;
    receivedCityNameLabel.text = receivedCity.MstCity.Name;

    destinationCityIcon.MstCity = destinationCity;
    destinationCityNameLabel.text = destinationCity.Name;

    titleReceivedCityIcon.MstCity = receivedCity.MstCity;
    titleReceivedCityNameLabel.text = receivedCity.MstCity.Name;

    // addTrustLabel gets the pre-order trust value and currentTrustLabel the post-order value,
    // both with a "%" suffix.
    addTrustLabel.text = oldReceivedCity.TrustPoint + "%";
    currentTrustLabel.text = receivedCity.TrustPoint + "%";

    rewardMoneyLabel.text = mstOrderSheet.RewardMoney.ToString();
    compensationMoneyLabel.text = cityOrder.CompensationMoney.ToString();

    if(oldReceivedCity.IsExistNextLevel) {
      friendshipPlusLabel.text = "+" + mstOrderSheet.RewardFriendshipPoint;

      friendshipView.Initialize(oldReceivedCity);
      // The transition animation starts before the friendship animation is set up, so the bar only
      // begins moving after roughly a second.
      yield return WaitAnimation("isTransition");

      friendshipView.InitializeAnimation(oldReceivedCity, receivedCity);
      // Each level-up the view reports adds one friendship-up effect under friendshipUpEffect.
      friendshipView.LevelupObservable.Subscribe(_ => SharedPrefab.Find("EffectFriendshipUp").InstantiateTo(friendshipUpEffect.transform));

      // Example: going from level 2 to level 4 gives a difference of 2. One level-up sequence
      // interrupts with both levels, and each ocean route activated between levels 2 and 4 gets
      // its own generated sequence.
      if(receivedCity.FriendshipLevel - oldReceivedCity.FriendshipLevel != 0) {
        var seq = SingletonBehaviour<SequenceManager>.Instance.Interrupt<SequenceTradeFriendshipLevelUp>();
        seq.SetParameters(receivedCity.MstCity, oldReceivedCity.FriendshipLevel, receivedCity.FriendshipLevel);

        IList<MstOceanRoute> oceans = MstCityFriendshipActivation.GetActivateOceanRoutes(receivedCity, oldReceivedCity.FriendshipLevel, receivedCity.FriendshipLevel);
        foreach(var ocean in oceans) {
          SequenceTradeActivateOceanRoute sequence = SingletonBehaviour<SequenceManager>.Instance.Generate<SequenceTradeActivateOceanRoute>(false, false);
          sequence.SetParameters(ocean);
        }
      }

      // Waits for the first animation-end signal. If the new level is the last one, the plus label
      // is hidden then.
      yield return friendshipView.AnimationEndObservable.First().Do(_ => {
        if(!receivedCity.IsExistNextLevel) {
          friendshipPlusLabel.enabled = false;
        }
      }).ToYieldInstruction(token);
    } else {
      friendshipPlusLabel.enabled = false;
      friendshipView.Initialize(receivedCity);

      // Rank points launch from the friendship view's position. This happens only in this branch.
      IngameController.Instance.AddRankPoint(cityOrder.MstCityOrder.MstCityOrderSheet.RewardRankPoint, friendshipView.transform.position, IconLauncher.Type.Homing);
      yield return WaitAnimation("isTransition");
    }
  }

  /// <summary>
  /// Waits a fixed frame plus one second after raising the flag, not for the animation itself to
  /// end. With no animator assigned it returns at once.
  /// </summary>
  IEnumerator WaitAnimation(string flgName) {
    if(cutinOrderAnimator == null) {
      yield break;
    }

    cutinOrderAnimator.SetBool(flgName, true);
    yield return null;
    yield return new WaitForSeconds(1.0f);
  }
}
