/*
 * Shows a tree slot's growth by swapping one sprite from viewLevelSprites to match production
 * progress, and passes taps and time skips to its facility. Utilize builds the slot model directly
 * and starts the timer. The progress, complete and collect callbacks each refresh the sprite and
 * the draw order. A time skip first calls OnChopTimeTree, which stops the timer and completes
 * locally with updating set. OnChopTimeTreeSuccess then applies TreeComplete to the model and
 * clears updating.
 */
using UnityEngine;

public class TreeSlot : FacilitySlot {
    [SerializeField]
    private SpriteRenderer viewRenderer;

    [SerializeField]
    private Sprite[] viewLevelSprites;

    private TreeFacility owner;

    /// <summary>
    /// -99 never equals a computed index (-1 or higher), so the first UpdateView always applies a
    /// sprite or hides the renderer.
    /// </summary>
    private int currentViewIndex = -99;

    public override void Initialize(UtilityFacilityBase facility, FacilitySlotModel facilitySlotModel) {
        base.Initialize(facility, facilitySlotModel);

        owner = facility as TreeFacility;

        UpdateView();
    }
    
    void Start() {
        UpdateOrders();
    }

    public override void OnTap(bool isHome) {
        facility.OnTap(isHome);
    }

    public override bool Collect() {
        // A withered tree yields false without reaching base collection.
        if (facility.Model.IsWithered) {
            return false;
        }

        bool ret = base.Collect();

        return ret;
    }

    public override void Utilize(MstItemRecipe mstItemRecipe, AvatarModel avatarModel, bool allowAlchemize, System.Action onSuccess = null, System.Action onCancel = null, System.Action onAlchemizeExecute = null) {
        // The avatar, allowAlchemize, onCancel and onAlchemizeExecute arguments are ignored. The
        // model is built with a null avatar, and onSuccess runs at once.
        slotModel = FacilitySlotModel.CreateTo(facility.Model, null, mstItemRecipe);
        SetRemainingTimer();

        OnUtilize(mstItemRecipe, null);

        if (onSuccess != null) {
            onSuccess();
        }
    }

    protected override void OnUtilize(MstItemRecipe mstItemRecipe, AvatarModel avatarModel) {
        UpdateView();
        UpdateOrders();
    }

    protected override void OnProgress() {
        UpdateView();
        UpdateOrders();
    }

    protected override void OnComplete() {
        // During a chop-time skip, TreeComplete is left to OnChopTimeTreeSuccess, so the model is
        // not completed here as well.
        if (!isChopTime) {
            slotModel.TreeComplete();
        }

        UpdateView();
        UpdateOrders();

        HideToolTip();
        facility.OnProduceCompleted();
        isChopTime = false;
    }

    protected override void OnCompleteSuccess() {
        // Unity's == treats a destroyed object as null, so a callback arriving after destruction
        // does nothing.
        if (this == null) { return; }

        UpdateView();
        UpdateOrders();

        updating = false;
    }

    public void OnChopTimeTree() {
        updating = true;

        // The counter's completion callback is detached before the timer stops. OnComplete is then
        // called directly below.
        counter.OnCompleted = null;
        RemainingTimeExecuter.StopTimer(counter);

        isChopTime = true;

        OnComplete();
    }

    public void OnChopTimeTreeSuccess() {
        slotModel.TreeComplete();

        OnCompleteSuccess();
    }

    public override void OnChopTime(int needCrystal, System.Action<int,Vector3> applyMethod) {
        var treeFacility = facility as TreeFacility;
        treeFacility.OnChopTime(needCrystal, applyMethod);
    }

    protected override void OnCollecte() {
        base.OnCollecte();

        ReapWheatEffect e = Util.InstantiateTo<ReapWheatEffect>(gameObject, SharedPrefab.Find("ReapWheat"));
        // The effect is given the last sprite, the fully grown stage.
        e.Initialize(viewLevelSprites[viewLevelSprites.Length - 1]);

        UpdateView();
        UpdateOrders();

        facility.Model.totalCollected++;
    }

    private void UpdateView() {
        if (viewLevelSprites.Length <= 0) {
            viewRenderer.gameObject.SetActive(false);
            return;
        }

        int nextIndex = -1;
        // Completed or updating shows the last sprite. Utilizing scales progress over the indexes
        // and truncates. Example: with 4 sprites and rate 0.7, (int)(3 × 0.7) = 2, and index 3
        // appears only at rate 1. Any other state keeps -1, which hides the renderer.
        if (IsCompleted || IsUpdating) {
            nextIndex = viewLevelSprites.Length - 1;
        } else if (IsUtilizing) {
            float rate = Mathf.Clamp01(counter.ProgressRate());
            nextIndex = (int)((viewLevelSprites.Length - 1) * rate);
        }

        if (currentViewIndex != nextIndex) {
            if (nextIndex < 0) {
                viewRenderer.gameObject.SetActive(false);
            } else {
                nextIndex = Mathf.Clamp(nextIndex, 0, viewLevelSprites.Length - 1);
                viewRenderer.sprite = viewLevelSprites[nextIndex];
                viewRenderer.gameObject.SetActive(true);

                // owner is null when the facility is not a TreeFacility, and GetComponent on it
                // would then fail.
                var swingTree = owner.GetComponent<SwingTree>();
                if (swingTree != null) {
                    if (swingTree.Material != null) {
                        viewRenderer.sharedMaterial = swingTree.Material;
                    }
                }
            }

            currentViewIndex = nextIndex;
        }
    }

    protected override void UpdateOrders() {
        // Draws one order above the facility, so the tree sprite sits on top of its base.
        int order = facility.OrderInLayer + 1;
        SetOrderInLayer(order);
        SetDepth(0);
    }

    public override void CloseAllRetainUI() {
        base.CloseAllRetainUI();
    }
}
