/*
 * Shows one angry noble's delivery demand and status, and runs a countdown until its anger ends.
 * Initialize stores the noble and a change callback, creates the RemainingTime widget once, then
 * refreshes the view and restarts the timer. Player actions run server promises: appeasing through
 * the reception window, spending crystals to shorten the time, and requesting or cancelling friend
 * help. On success they call onNobleChanged, UpdateTimer or UpdateView. The panel owns its
 * counter, stopping it before each replacement and on destroy, so only one timer per panel reports
 * back.
 */
using System;
using UniRx;
using UnityEngine;

public class ParadeAngryNoblePanel : MonoBehaviour {

  [SerializeField]
  UILabel deliverStatusLabel;

  [SerializeField]
  Prefab remainingTimePrefab;
  [SerializeField]
  Transform remainingTimeRoot;

  [SerializeField]
  Prefab successEffect;

  [SerializeField]
  Prefab failEffect;

  [SerializeField]
  GameObject descriptionView;
  [SerializeField]
  GameObject completedView;

  [SerializeField]
  ProductItemIcon itemIcon;

  [SerializeField]
  UILabel requiredAmountLabel;

  [SerializeField]
  UILabel availableAmountLabel;

  [SerializeField]
  UILabel afeterTitleLabel;

  [SerializeField]
  UIButton friendHelpButton;
  [SerializeField]
  UIButton friendHelpCancelButton;
  [SerializeField]
  GameObject friendHelpLabel;

  [SerializeField]
  Badge helpedFriendBadge;

  [SerializeField]
  UISprite friendIcon;

  [SerializeField]
  GameObject completedSubMessage;

  ParadeNobleModel noble;
  RemainingTime remainingTime;
  /// <summary>
  /// Countdown registered with RemainingTimeExecuter; null until the noble is first seen angry, and
  /// it must be stopped before being replaced.
  /// </summary>
  RemainingCounter counter;
  
  Transform effectPosition;
  System.Action onNobleChanged;

  /// <summary>
  /// Angry level last reported; OnProgress compares against it so onNobleChanged fires once per
  /// level change rather than on every tick.
  /// </summary>
  int currentAngryLevel;

  public void Initialize(ParadeNobleModel noble,
                         ParadeDeliverWindow baseUI,
                         Transform effectPosition,
                         Action onNobleChanged) {
    this.noble = noble;

    this.effectPosition = effectPosition;
    this.onNobleChanged = onNobleChanged;

    currentAngryLevel = noble.CurrentAngryLevel;

    // The widget is created and added to baseUI only on the first call, so re-initializing with
    // another noble reuses it instead of stacking copies.
    if (remainingTime == null) {
      remainingTime = remainingTimePrefab.InstantiateTo<RemainingTime>(remainingTimeRoot);
      baseUI.AddChild(remainingTime, false);
      remainingTime.OnCrystalUsed = OnChopTime;
    }

    UpdateView();
    UpdateTimer();
  }

  void UpdateView() {
    UpdateStatusView();    
    UpdateItemDescription();
    UpdateFriendHelpButtons();
    UpdateFriendDeliveryBadge();
  }

  void UpdateStatusView() {
    // A completed demand overrides the reason text; otherwise Change picks its own text and every
    // other reason falls to the Reduce text.
    if (noble.Demand.IsCompleted) {
      deliverStatusLabel.text = Localization.Get("ParadeAngryNoblePanel.DeliverCompleted.Text");

      completedSubMessage.SetActive(true);
    } else {
      if (noble.Reason == ParadeNobleModel.AngryReason.Change) {
        deliverStatusLabel.text = Localization.Get("ParadeAngryNoblePanel.Change.Text");
      } else {
        deliverStatusLabel.text = Localization.Get("ParadeAngryNoblePanel.Reduce.Text");
      }

      completedSubMessage.SetActive(false);
    }
  }

  void UpdateItemDescription() {
    if (noble.Demand.IsCompleted) {
      // 完了メッセージ
      descriptionView.SetActive(false);
      completedView.SetActive(true);
    } else {
      // 届け物の説明
      descriptionView.SetActive(true);
      completedView.SetActive(false);

      if (noble.Reason == ParadeNobleModel.AngryReason.Change) {
        afeterTitleLabel.text = Localization.Get("ParadeAngryNoblePanel.Change.AfeterTitle");
      } else {
        afeterTitleLabel.text = Localization.Get("ParadeAngryNoblePanel.Reduce.AfeterTitle");
      }

      ProductItem productItem;

      // A demand is either an item or a costume with a color; the same source feeds both the
      // ProductItem used for the available amount and the icon.
      if(noble.Demand.IsItem) {
        productItem = new ProductItem(noble.Demand.MstItem);
        itemIcon.Initialize(noble.Demand.MstItem);
      } else {
        productItem = new ProductItem(noble.Demand.MstCostume, noble.Demand.MstCostumeColor);
        itemIcon.Initialize(noble.Demand.MstCostume, noble.Demand.MstCostumeColor);
      }

      requiredAmountLabel.text = noble.Demand.RemainAmount.ToString();
      availableAmountLabel.text = productItem.Amount().ToString();

      friendHelpLabel.SetActive(noble.Demand.HelpRequested);
    }
  }

  /// <summary>
  /// Three states: completed shows a disabled help button with a gray friend icon, already
  /// requested shows only the cancel button, otherwise an enabled help button with a white icon.
  /// </summary>
  void UpdateFriendHelpButtons() {
    if(noble.Demand.IsCompleted) {
      friendHelpButton.gameObject.SetActive(true);
      friendHelpCancelButton.gameObject.SetActive(false);
      friendHelpButton.isEnabled = false;
      
      friendIcon.color = Color.gray;
      return;
    }

    if(noble.Demand.HelpRequested) {
      friendHelpButton.gameObject.SetActive(false);
      friendHelpCancelButton.gameObject.SetActive(true);
      return;
    }

    friendHelpButton.gameObject.SetActive(true);
    friendHelpCancelButton.gameObject.SetActive(false);
    friendHelpButton.isEnabled = true;
    friendIcon.color = Color.white;
  }

  void UpdateFriendDeliveryBadge() {
    helpedFriendBadge.Count = noble.UnreadFriendDeliveryCount;
  }

  /// <summary>
  /// The old counter is stopped first so it cannot keep firing callbacks; when the noble is not
  /// angry no new counter is made and the stopped one stays referenced.
  /// </summary>
  void UpdateTimer() {
    if(counter != null) {
      RemainingTimeExecuter.StopTimer(counter);
    }

    if (!noble.IsAngry) {
      return;
    }

    counter = new ParadeAngryNobleCounter();
    // AngryStartedAt and AngryUntil are read with .Value only after the IsAngry check above has
    // passed.
    counter.Initialize(noble.AngryStartedAt.Value, noble.AngryUntil.Value);
    counter.OnProgress = OnProgress;
    counter.OnCompleted = OnCompleted;
    RemainingTimeExecuter.StartTimer(counter);
    remainingTime.Initialize(counter);
  }

  /// <summary>
  /// Unregisters the counter so the executer stops calling OnProgress and OnCompleted on a
  /// destroyed panel.
  /// </summary>
  void OnDestroy() {
    if(counter != null) {
      RemainingTimeExecuter.StopTimer(counter);  
    }
  }

  /// <summary>
  /// For example, a level change from 2 to 1 notifies the owner once and updates the cached level
  /// to 1.
  /// </summary>
  void OnProgress() {
    if(currentAngryLevel != noble.CurrentAngryLevel) {
      onNobleChanged();

      currentAngryLevel = noble.CurrentAngryLevel;
    }
  }

  void OnCompleted() {
    onNobleChanged();
  }

  /// <summary>
  /// The reception window reports its choice only as it disappears; closing it without a decided
  /// member does nothing.
  /// </summary>
  public void OnReceptionButtonTap() {
    var window = UIManager.Instance.PresentUI<ParadeReceptionWindow>();
    window.Initialize();
    window.OnDisappeared = () => {
        if (window.DecidedMember != null) {
          OnReceptionAvatarSelected(window.DecidedMember);
        }
    };
  }

  /// <summary>
  /// Stops the timer and clears its callbacks so the countdown cannot complete or change level
  /// while the reduction request is pending. On success apply gets the crystal count and the owner
  /// is notified. On conflict the diamond window closes, the message is shown, and UpdateTimer
  /// starts a fresh counter from the noble's times.
  /// </summary>
  void OnChopTime(int crystal, Action<int, Vector3> apply) {
    RemainingTimeExecuter.StopTimer(counter);

    // 完了コールバックをNilに
    counter.OnCompleted = null;
    counter.OnProgress = null;

    noble.ReduceAngryTime()
      .Done(_ => apply(crystal, Vector3.zero))
      .Done(_ => onNobleChanged())
      .Conflict(msg => {
          remainingTime.CloseDiamondWindow();
          ConfirmWindow.GenerateOK(msg, null);
          UpdateTimer();
          onNobleChanged();
      }).AddTo(this);
  }

  void ShowEffect(bool success) {
    if(success) {
      successEffect.InstantiateTo(effectPosition);
    } else {
      failEffect.InstantiateTo(effectPosition);
    }
  }

  /// <summary>
  /// After the member's avatar loads, members that are neither IsForeign nor IsOb also update the
  /// user's per-avatar record in ParadeBundle, created when missing; the member itself is updated
  /// in every case.
  /// </summary>
  void IncreaseManneri(ParadeMemberModel member) {
      member.Avatar.Done(avarar => {
        if (!member.IsForeign && !member.IsOb) {
          var manneri = Game.User.ParadeBundle.FindOrCreateManneri(member.AvatarId.Value);
          manneri.AppeaseNoble(avarar);
        }

        member.AppeaseNoble(avarar);
      });
  }

  void OnReceptionAvatarSelected(ParadeMemberModel member) {
    // Appeasing is refused with a message when the noble is no longer angry.
    if(!noble.IsAngry) {
      ConfirmWindow.GenerateOK(Localization.Get("ParadeAngryNoblePanel.AlreadyNormalState"), null);
      return;
    }

    // AngryUntil before appeasing; if the result's AngryUntil differs, the success effect plays,
    // otherwise the fail effect.
    GameTime prev = noble.AngryUntil.Value;

    noble.Appease(member)
      .WithLock()
      .Done(n => {
        IncreaseManneri(member);

        onNobleChanged();
        UpdateTimer();
        ShowEffect(prev != n.AngryUntil.Value);
      }).Conflict(msg => {
          ConfirmWindow.GenerateOK(msg, null);
      }).AddTo(this);
  }

  /// <summary>
  /// Help request and cancel both lock input during the call and, on success, refresh the whole
  /// view, which swaps the help and cancel buttons.
  /// </summary>
  public void OnFriendHelpButton() {
    noble.Demand.RequestHelp().WithLock()
    .Done(_ => UpdateView())
    .Conflict(msg => {
      ConfirmWindow.GenerateOK(msg, null);
    }).AddTo(this);
  }

  public void OnFriendHelpCancelButton() {
    noble.Demand.CancelHelp().WithLock()
    .Done(_ => UpdateView())
    .Conflict(msg => {
      ConfirmWindow.GenerateOK(msg, null);
    }).AddTo(this);
  }

  public void OnHelpedListButton() {
    var window = UIManager.Instance.PresentUI<ParadeFriendDeliveryWindow>();
    // The badge is refreshed when the list closes because opening it marks the listed deliveries
    // read.
    window.OnDisappeared = () => UpdateFriendDeliveryBadge();
  }
}
