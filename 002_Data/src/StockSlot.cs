/*
 * Animates a livestock slot that wanders inside its facility, driven by the slot's status.
 * SetStatus is the hub. It fires the animator trigger and picks a random target on entering Walk.
 * It resets the idle timer on entering Idle. It enables the component (raising onEnabled) for Walk
 * and Idle, and disables it (raising onDisabled) for Hungry and Wait. While enabled, Update
 * alternates between moving toward the target and idling for two seconds. Lifecycle callbacks
 * (utilize, complete, tap, view disappearing) switch the status. Random targets and drop clamping
 * use the facility's FreeWalkArea and the farm tile grid.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class StockSlot : FacilitySlot {
    private enum StockStatus {
        Hungry,
        Walk,
        Idle,
        Wait,
    }

    /// <summary>
    /// How long, in seconds, the Idle state lasts before Update switches back to Walk.
    /// </summary>
    private const float animChangeSeconds = 2.0f;

    private readonly Vector3 utilizingViewOffset = new Vector3(0, 20, 0);

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private string moveTapSE = string.Empty;

    [SerializeField, ReadOnly]
    private StockStatus stockStatus;

    private Move2DUniformLinear move2d;

    [SerializeField]
    private float speed = 1;

    [SerializeField, ReadOnly]
    private float idleTimer;

    /// <summary>
    /// Sibling slots read this in GetRandomTargetPos to learn where each animal is heading.
    /// </summary>
    public Vector2 MoveTarget { get { return move2d.Target; } }

    private FacilityModel.Direction prevDirection;

    public System.Action onEnabled;
    public System.Action onDisabled;

    /// <summary>
    /// move2d is created here, and Start, Update, RestorePosition and AdjustDropPosition all use
    /// it, so Initialize must run before them.
    /// </summary>
    public override void Initialize(UtilityFacilityBase facility, FacilitySlotModel facilitySlotModel) {
        base.Initialize(facility, facilitySlotModel);

        move2d = new Move2DUniformLinear(transform, speed, Move2DBase.Mode.Local);
        prevDirection = facility.Direction;
    }

    /// <summary>
    /// Waiting and completed slots both start Hungry, which disables Update. A utilizing slot
    /// starts walking and registers its notification for endAt again.
    /// </summary>
    void Start() {
        if (IsWaiting) {
            SetStatus(StockStatus.Hungry);
        } else if (IsUtilizing) {
            SetStatus(StockStatus.Walk);
        } else if (IsCompleted) {
            SetStatus(StockStatus.Hungry);
        }

        UpdateOrders();

        if (IsUtilizing) {
            var stockFarmFacility = facility as StockFarmFacility;
            stockFarmFacility.SetNotification(slotModel.endAt);
        }
    }

    /// <summary>
    /// The target is set to the current position, so Update reaches Idle at once instead of walking
    /// away.
    /// </summary>
    public void RestorePosition() {
        transform.localPosition = GetRandomTargetPos();
        move2d.SetTarget(transform.localPosition);
        // Random.Range with ints excludes the maximum, giving 0 to 999, so values 500 to 999 (half
        // of them) face back.
        int value = Random.Range(0, 1000);
        if (value >= 500)
        {
            SetBack();
        }
        else
        {
            SetFront();
        }

        UpdateOrders();
    }

    void Update() {
        if (stockStatus == StockStatus.Walk) {
            // A change in facility direction since the last frame sends the walker toward a
            // freshly picked target.
            if (prevDirection != facility.Direction) {
                move2d.SetTarget(GetRandomTargetPos());
            }
            prevDirection = facility.Direction;

            if (!move2d.IsArrivedTarget) {
                move2d.BeforeUpdate();
                move2d.Update();

                UpdateDirection();

                UpdateOrders();

                // Arrival after a move step switches the walker to Idle.
                if (move2d.IsArrivedTarget) {
                    SetStatus(StockStatus.Idle);
                }
            } else {
                // A walker already on its target goes straight to Idle.
                SetStatus(StockStatus.Idle);
            }
        } else if (stockStatus == StockStatus.Idle) {
            // The timer starts at animChangeSeconds, so at 60 fps Idle lasts about 120 frames (2.0
            // s / 0.0167 s).
            idleTimer -= Time.deltaTime;
            if (idleTimer <= 0.0f) {
                SetStatus(StockStatus.Walk);
            }
        }
    }

    protected override void OnUtilize(MstItemRecipe mstItemRecipe, AvatarModel avatarModel) {
        base.OnUtilize(mstItemRecipe, avatarModel);

        SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep();

        SetStatus(StockStatus.Walk);

        var stockFarmFacility = facility as StockFarmFacility;
        stockFarmFacility.SetNotification(slotModel.endAt);
    }

    protected override void OnComplete() {
        base.OnComplete();

        SingletonBehaviour<TutorialManager>.Instance.CompleteOneStep();

        SetStatus(StockStatus.Hungry);
    }

    public override void OnChopTime(int needCrystal, System.Action<int,Vector3> applyMethod) {
        var stockFarmFacility = facility as StockFarmFacility;
        // The pending notification for endAt is cancelled before base handles the time skip.
        stockFarmFacility.CancelNotification(slotModel.endAt);

        base.OnChopTime(needCrystal, applyMethod);
    }

    /// <summary>
    /// Assigned as the utilizing view's onDisappeared in OnTap. Walking resumes only if the slot is
    /// still utilizing when the view closes.
    /// </summary>
    private void OnUtilizeingViewDisappeared() {
        if (IsUtilizing) {
            SetStatus(StockStatus.Walk);
        }
    }

    public override void OnTap(bool isHome) {
        if (!isHome) { return; }

        // Taps are ignored during the tutorial step group tagged "BuyChicken".
        if (SingletonBehaviour<TutorialManager>.Instance.InTutorial && SingletonBehaviour<TutorialManager>.Instance.CurrentStepGroup.EventTag == "BuyChicken") {
            return;
        }

        switch (CurrentStatus) {
            case Status.Waiting:
                facility.OnTap(isHome);
                break;
            // Tapping a producing animal plays the optional sound and shows the utilizing view
            // through base, raised by the offset. Wait then holds the animal still until the view
            // disappears.
            case Status.Utilizing:
                if (!string.IsNullOrEmpty(moveTapSE)) {
                    SingletonBehaviour<SoundManager>.Instance.PlaySound(moveTapSE, 0);
                }
                base.OnTap(isHome);

                utilizingView.SetOffset(utilizingViewOffset);
                utilizingView.onDisappeared = OnUtilizeingViewDisappeared;

                SetStatus(StockStatus.Wait);
                break;
            case Status.Completed:
                facility.OnTap(isHome);
                break;
        }
    }

    public override void CloseAllRetainUI() {
        base.CloseAllRetainUI();

        facility.CloseAllRetainUI();
    }

    private void SetStatus(StockStatus nextSta) {
        stockStatus = nextSta;

        switch (stockStatus) {
            case StockStatus.Hungry:
                animator.SetTrigger("Hungry");
                break;
            case StockStatus.Walk:
                animator.SetTrigger("Walk");
                break;
            case StockStatus.Idle:
                animator.SetTrigger("Idle");
                break;
            // Wait shares the Idle animation but sets no timer, and the check below disables the
            // component, so the animal stays until told otherwise.
            case StockStatus.Wait:
                animator.SetTrigger("Idle");
                break;
        }

        if (stockStatus == StockStatus.Walk) {
            move2d.SetTarget(GetRandomTargetPos());
        }
        if (stockStatus == StockStatus.Idle) {
            idleTimer = animChangeSeconds;
        }

        if (stockStatus == StockStatus.Hungry || stockStatus == StockStatus.Wait) {
            enabled = false;
            if (onDisabled != null) {
                onDisabled();
            }
        } else {
            enabled = true;
            if (onEnabled != null) {
                onEnabled();
            }
        }
    }

    private void UpdateDirection() {
        // Horizontal speeds under 0.01 leave facing unchanged, so near-vertical moves do not flip
        // the sprite.
        if (Mathf.Abs(move2d.Velocity.x) < 0.01f) {
            return;
        }

        // Positive x velocity faces back and negative x velocity faces front.
        var goLeft = (move2d.Velocity.x > 0);
        if (goLeft) {
            SetBack();
        } else {
            SetFront();
        }
    }

    /// <summary>
    /// Keeps a dropped animal inside the walk area. The local position is converted to grid
    /// coordinates relative to the area, clamped to a 10-unit margin on each side, and converted
    /// back. Example: with areaSize.x = 100, a grid x of 95 becomes 90 and a grid x of 4 becomes
    /// 10.
    /// </summary>
    public void AdjustDropPosition() {
        StockFarmFacility facility = (StockFarmFacility)this.facility;
        FreeWalkArea freeWalkArea = facility.GetComponent<FreeWalkArea>();

        Vector3 areaBase = freeWalkArea.LocalAreaBase;
        Vector3 areaSize = freeWalkArea.LocalAreaSize;

        Vector3 areaOrigin = FarmRoot.Territory.Tiles.TileOrigin;

        float margin = 10.0f;

        float leftLimit     = margin;
        float rightLimit    = areaSize.x - margin;
        float bottomLimit   = margin;
        float upperLimit    = areaSize.y - margin;

        Vector3 localPosForArea = transform.localPosition - areaBase;
        Vector3 gridPos = FarmRoot.Territory.Tiles.WorldToGridPosition(localPosForArea + areaOrigin);

        float restrictedX = Mathf.Clamp(gridPos.x, leftLimit, rightLimit);
        float restrictedY = Mathf.Clamp(gridPos.y, bottomLimit, upperLimit);

        Vector3 restrictedPos = FarmRoot.Territory.Tiles.GridPositionToWorld(restrictedX, restrictedY);

        Vector3 resultPos = restrictedPos + areaBase - areaOrigin;
        // The original depth is kept, because the grid round trip only handles x and y.
        resultPos.z = transform.localPosition.z;
        
        transform.localPosition = resultPos;

        if (facility.Direction == FacilityModel.Direction.Back)
        {
            SetBack();
        }

        // Setting the target to the new position stops any walk toward a point chosen before the
        // drop.
        move2d.SetTarget(transform.localPosition);
    }

    private Vector2 GetRandomTargetPos() {
        StockFarmFacility facility = (StockFarmFacility)this.facility;

        List<Vector2> localPositions = new List<Vector2>();
        // Gathers every sibling's move target, this slot's included, as points transformed by the
        // facility transform. These are handed to FreeWalkArea alongside that transform.
        foreach (var s in facility.Slots.ConvertAll<GameObject>(s => s.gameObject)) {
            if (s == null) { continue; }
            var stockSlot = s.GetComponent<StockSlot>();
            if (stockSlot == null) { continue; }

            localPositions.Add(facility.transform.TransformPoint(stockSlot.MoveTarget));
        }

        FreeWalkArea freeWalkArea = facility.GetComponent<FreeWalkArea>();
        // Without a FreeWalkArea the current position is returned, so Walk arrives at once and
        // falls through to Idle.
        if (freeWalkArea == null) {
            return transform.localPosition;
        }

        return freeWalkArea.GetRandomTargetPos(localPositions, facility.transform);
    }

    /// <summary>
    /// Called by StockSlotHungry while this component is disabled, to keep draw order current.
    /// </summary>
    public void UpdateForDisabled() {
        if (facility == null) { return; }
        UpdateOrders();
    }

    /// <summary>
    /// While dropping, the animal stops updating and loses its collider, and order 32000 draws it
    /// above the other sprites.
    /// </summary>
    public void DropStart() {
        enabled = false;
        GetComponent<Collider2D>().SetEnabled(false);
        SetOrderInLayer(32000);
    }
}
