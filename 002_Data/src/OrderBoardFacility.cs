/*
 * A Unity facility component that drives an order board. A coroutine waits for the order manager
 * to initialize, then once per `updateInterval` shows or hides each sheet slot and maintains the
 * princess order. Taps on the facility, or on its truck, either collect a finished order or open
 * the board window. The truck is generated only after the manager is initialized; it is destroyed
 * and regenerated around layout editing. Tutorial events temporarily replace the truck's
 * ship-complete callback and restore `OnShipComplete` when they finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Tutorial;

public class OrderBoardFacility : FacilityBase, ILayoutBehaviour
{
    /// <summary>
    /// Seconds between passes of UpdateOrderSheet.
    /// </summary>
    private readonly float updateInterval = 1f;

    [SerializeField]
    private Sheet[] sheets = new Sheet[12];

    /// <summary>
    /// Null until CreateTruckRoutine or EndLayoutEdit assigns it, and Unity treats it as null after
    /// StartLayoutEdit destroys it.
    /// </summary>
    private Truck truck;
    /// <summary>
    /// Checked against null so that a second window is not presented while one exists.
    /// </summary>
    private OrderBoardWindow window;
    /// <summary>
    /// True while a princess order replacement request is pending, so the one-second loop does not
    /// start another.
    /// </summary>
    private bool isReplacingPrincessOrder;

    /// <summary>
    /// Root toggles the whole slot; appeared and possible are always set as opposites.
    /// </summary>
    [System.Serializable]
    public struct Sheet
    {
        public GameObject root;
        public GameObject appeared;
        public GameObject possible;
    }

    public override void Start()
    {
        base.Start();
        StartCoroutine(UpdateOrderSheet());
    }

    public override void OnTap(bool isHome)
    {
        base.OnTap(isHome);
        // Outside home mode the tap does nothing beyond the base handling.
        if (!isHome) return;
        OpenOrReceive();
    }

    protected override void RestoreWorking()
    {
        StartCoroutine(CreateTruckRoutine());
    }

    private IEnumerator CreateTruckRoutine()
    {
        var manager = OrderBoardManager.Instance;
        // GenerateTruck is only called once the manager reports it is initialized.
        while (!manager.IsInitialized) {
            yield return null;
        }
        truck = manager.GenerateTruck();
        // Tapping the truck follows the same path as tapping the facility.
        truck.onTap = OpenOrReceive;
        truck.onShipComplete = OnShipComplete;
    }

    public void OpenOrReceive()
    {
        // An arrived truck carries a complete order. Input stays transparently locked until
        // Collect invokes its callback.
        if (truck.ActionState == Truck.ActionStateType.Arrived) {
            var order = OrderBoardManager.Instance.GetCompleteOrder();
            UIManager.Instance.Lock(UIManager.LockType.Transparent);
            truck.Collect(order, () => UIManager.Instance.Unlock());
        } else if (window == null) {
            // During the main tutorial the window opens only when the truck is decidable.
            if (TutorialManager.Instance.InTutorial) {
                if (!truck.IsDecidable) {
                    return;
                }
            }
            // If the princess-order supplemental tutorial changes from not incomplete to
            // incomplete during Insert, the index is reloaded before the window opens. Otherwise
            // the window opens directly. The last argument of Insert is true only outside the
            // tutorial and at or above the activation rank.
            var before = TutorialManager.Instance
                .FindSupplementalTutorial(SupplementalTutorialModel.Categories.PrincessOrder)
                .IsIncompleted;
            TutorialManager.Instance.Insert(SupplementalTutorialModel.Categories.PrincessOrder, () => {
                var after = TutorialManager.Instance
                    .FindSupplementalTutorial(SupplementalTutorialModel.Categories.PrincessOrder)
                    .IsIncompleted;
                if (!before && after) {
                    OrderBoardManager.Instance.ReloadIndex().Done(orders => {
                        window = UIManager.Instance.PresentUI<OrderBoardWindow>("OrderBoardWindow");
                        window.Initialize(truck);
                    }).AddTo(this);
                } else {
                    window = UIManager.Instance.PresentUI<OrderBoardWindow>("OrderBoardWindow");
                    window.Initialize(truck);
                }
            }, !TutorialManager.Instance.InTutorial && Game.User.Rank.Level >= PrincessOrderModel.activateRankLevel);
        }
    }

    private IEnumerator UpdateOrderSheet()
    {
        while (!OrderBoardManager.Instance.IsInitialized) {
            yield return null;
        }

        // Unity's overloaded null check ends the loop once this component is destroyed.
        while (this != null) {
            for (var i = 0; i < sheets.Length; i++) {
                var order = OrderBoardManager.Instance.FindOrInitializeByIndex(i);
                // A princess sheet appears only at or above the activation rank and while the
                // order is not failed. If Products is null, the appeared and possible objects keep
                // their previous state.
                if (order.IsPrincessOrder) {
                    var princessOrder = order as PrincessOrderModel;
                    var isAppeared = Game.User.Rank.Level >= PrincessOrderModel.activateRankLevel && !princessOrder.IsFailed;
                    sheets[i].root.SetActive(isAppeared);
                    if (isAppeared && princessOrder.Products != null) {
                        var isPossible = princessOrder.PrincessOrderState == PrincessOrderModel.States.Activated &&
                                         princessOrder.IsPossible(Game.User.Costumes);
                        sheets[i].appeared.SetActive(!isPossible);
                        sheets[i].possible.SetActive(isPossible);
                    }
                } else {
                    // King orders stay visible even when not enabled. Only an enabled order whose
                    // items the user has is marked possible.
                    var isAppeared = !order.IsDisAppeared && (order.IsKingOrder || order.IsEnabled);
                    sheets[i].root.SetActive(isAppeared);
                    if (isAppeared) {
                        var isCheck = order.IsEnabled && order.IsPossible(Game.User.Items);
                        sheets[i].appeared.SetActive(!isCheck);
                        sheets[i].possible.SetActive(isCheck);
                    }
                }
            }
            // Princess order maintenance runs after every refresh pass.
            princessOrderRoutine();
            yield return new WaitForSeconds(updateInterval);
        }
    }

    private void princessOrderRoutine()
    {
        if (Game.User.Rank.Level < PrincessOrderModel.activateRankLevel) {
            return;
        }
        var order = OrderBoardManager.Instance.GetPrincessOrder();
        if (order == null) {
            return;
        }
        // Called on every pass, before the failure check.
        order.resetTodayDeliveredCountInChangeDay();
        if (order.IsFailedToRecover && !isReplacingPrincessOrder) {
            isReplacingPrincessOrder = true;
            // The flag is cleared after ChangeOrder on success, or on failure. The second Done
            // cancels the local notification keyed by the replaced order's Id.
            PrincessOrderModel.Create().Done(newOrder => {
                OrderBoardManager.Instance.ChangeOrder(order, newOrder);
                isReplacingPrincessOrder = false;
            }).Done(_ => {
                LocalNotificationManager.CancelNotification(order.Id);
            }).Fail(_ => {
                isReplacingPrincessOrder = false;
            }).AddTo(this);
        }
    }

    private void OnShipComplete()
    {
        // Ship completion reaches the window only while one exists.
        if (window != null) {
            window.OnShipComplete();
        }
    }

    public void StartLayoutEdit()
    {
        if (truck != null) {
            Destroy(truck.gameObject);
        }
    }

    public void EndLayoutEdit()
    {
        // An existing truck is kept, so this method does not create a second one.
        if (truck != null) {
            return;
        }
        truck = OrderBoardManager.Instance.GenerateTruck();
        truck.onTap = OpenOrReceive;
        truck.onShipComplete = OnShipComplete;
    }

    public void OnEnterTutorial(Tutorial.Event e)
    {
        switch (e.stepGroup.EventTag) {
            // The temporary callback checks for null because the truck may be destroyed before
            // shipping ends. It then completes the step, unlocks input and restores
            // OnShipComplete.
            case "ComeupTruck":
                truck.gameObject.SetActive(true);
                truck.ForceChangeAction(Truck.ActionStateType.Ship, "TruckTutorial");
                truck.ForceChangeAction(Truck.ActionStateType.Ship, "AvaTruckTutorial");
                truck.onShipComplete = () => {
                    if (truck == null) {
                        return;
                    }
                    truck.ForceChangeAction(Truck.ActionStateType.Collected, "Collected");
                    IngameController.Instance.UnlockInput();
                    TutorialManager.Instance.CompleteOneStep();
                    truck.onShipComplete = OnShipComplete;
                };
                IngameController.Instance.LockInput();
                IngameCamera.Instance.ToFollowCamera(truck.transform);
                break;
            // The indicator is placed 25 units above the truck right away if it is decidable;
            // otherwise it appears after the next ship completion.
            case "CarryOrder":
                truck.GetComponent<Collider2D>().SetEnabled(true);
                if (truck.IsDecidable) {
                    IndicatorFactory.GenerateForField(
                        truck.gameObject, new Vector2(0, 25), Indicator.Direction.Down
                    );
                } else {
                    truck.onShipComplete = () => {
                        if (truck == null) {
                            return;
                        }
                        IndicatorFactory.GenerateForField(
                            truck.gameObject, new Vector2(0, 25), Indicator.Direction.Down
                        );
                        truck.onShipComplete = OnShipComplete;
                    };
                }
                break;
            // Locks every field object for this tutorial step.
            case "BuyFeedMill":
                SingletonBehaviour<TutorialManager>.Instance.LockAllFieldObject();
                break;
        }
    }
}
