/*
 * Manages the player's farm layouts. It loads the layout list, runs an edit session on one layout,
 * and saves, switches, copies or expands layouts, mostly through UniPromise chains tied to this
 * component's lifetime with AddTo. StartEdit sets EditTarget either from server detail or from
 * locally stored data, clears overlapping weeds, and switches facilities and avatars into edit
 * mode while observers are suspended; EndEdit undoes this and clears EditTarget. During a session,
 * UpdatePosition, UpdateStock and Putback change EditTarget and mirror it to local storage.
 * AllPutback runs two coroutines that share flags so the local save happens once, after both
 * finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniPromise;
using UniRx;
using UnityEngine.UI;

[RequireComponent (typeof(UITexture))]
public class LayoutManager : MonoBehaviour
{
	/// <summary>
	/// Rejection reason used when the player declines a confirmation or crystal window, so callers
	/// can tell a cancel apart from a real failure.
	/// </summary>
	public class CancelException : Exception
	{
		public CancelException ()
		{
		}
	}

	/// <summary>
	/// Keeps a copy of the in-progress edit so a session can be resumed; existLocalData reports
	/// whether such a copy exists.
	/// </summary>
	private LayoutLocalDataController localDataController = new LayoutLocalDataController();

	/// <summary>
	/// Null until LoadLayouts succeeds, and set to null again at the start of each reload; IsReady
	/// tests exactly this.
	/// </summary>
	public List<Model.LayoutModel> Layouts { get; private set; }
	public Model.LayoutModel EditTarget { get; private set; }

	/// <summary>
	/// Flipped by ToggleEditOneTouch and reset to false whenever EndEdit runs.
	/// </summary>
	public bool EditOneTouch { get; private set; }

	/// <summary>
	/// Must run before LoadLayouts, whose slot padding reads AvailableCount, and before any
	/// Thumbnail call.
	/// </summary>
	public void Initialize ()
	{
		Thumbnail = new LayoutThumbnail(this.captureCamera);
		this.AvailableCount = Game.User.LayoutCapacity;
		this.MaxCount = Game.Mst.LayoutSettings.Count;
	}

	public bool IsReady {
		get {
			return this.Layouts != null;
		}
	}
	public LayoutThumbnail Thumbnail { get; private set; }
	public int AvailableCount { get; private set; }
	public int MaxCount { get; private set; }
	/// <summary>
	/// True when the edited layout is the active one, or when no loaded layout is active at all;
	/// ConfirmSaveLayout uses it together with NeedPut to refuse a save. Reading it needs Layouts
	/// to be loaded.
	/// </summary>
	private bool IsEditActiveLayout {
		get {
			if (this.EditTarget == null) {
				return false;
			}
			else {
				return this.EditTarget.Active || !this.Layouts.Exists(l => l.Active);
			}
		}
	}

    public bool existLocalData
    {
        get { return localDataController.existLocalData; }
    }
    /// <summary>
    /// Layouts is cleared first so IsReady is false during the request. Empty slots are padded:
    /// with AvailableCount 3 and server layouts 1 and 3, a blank LayoutModel(2) is added and the
    /// list is then sorted to 1, 2, 3. Slots above AvailableCount are never added.
    /// </summary>
    public UniPromise.Promise<List<Model.LayoutModel>> LoadLayouts ()
	{
		this.Layouts = null;
		return Model.LayoutModel.Index ()
			.Done (loadedLayouts => {
				this.Layouts = loadedLayouts;
				for (var layoutNumber = 1; layoutNumber <= this.AvailableCount; layoutNumber++) {
					if (this.Layouts.Exists (layout => layout.LayoutNumber == layoutNumber)) {
						continue;
					}
					this.Layouts.Add (new Model.LayoutModel (layoutNumber));
				}
			})
			.Done (_ => this.Layouts.Sort ((l, r) => l.LayoutNumber - r.LayoutNumber))
			.AddTo (this);
	}

	/// <summary>
	/// With existLocalData false, the layout is looked up by number and its detail fetched;
	/// otherwise the locally saved model is loaded and rebuilt, and the interrupt button shows only
	/// if the server layout with the same number is active.
	/// </summary>
	public UniPromise.Promise<Unit> StartEdit (int layoutNumber, bool existLocalData = false)
	{
		UniPromise.Promise<Unit> editResult = null;
        if (!existLocalData)
        {
            this.EditTarget = Layouts.Find(l => l.LayoutNumber == layoutNumber);
            editResult = this.EditTarget.Detail();

            LayoutEditPanel layoutEditPanel = IngameController.Instance.IngameUIRoot.IngamePanel.LayoutEdit;
            layoutEditPanel.SetInterruptButton(false);
        }
        else
        {
            this.EditTarget = localDataController.Load();
            editResult = EditTarget.ReBuild();

            LayoutEditPanel layoutEditPanel = IngameController.Instance.IngameUIRoot.IngamePanel.LayoutEdit;
            layoutEditPanel.SetInterruptButton(Layouts.Find(l => l.LayoutNumber == EditTarget.LayoutNumber).Active);
        }

		if (this.EditTarget == null) {
			throw new Exception ("編集対象がありません");
		}

		// Every exit from the chain below calls Unlock: the success step, Fail, and Disposed.
		UIManager.Instance.Lock (UIManager.LockType.Normal);
		// Weeds overlapping the layout are handled before OnLayoutEditStart fires, facilities are
		// switched before avatars, and balloon, business and parade observers stay suspended until
		// EndEdit resumes them. Any rejection, including CancelException from the crystal window,
		// clears EditTarget.
		return editResult
			.Then (_ => this.ConfirmWeeds (this.EditTarget))
			.Then (_ => this.RemoveWeeds (this.EditTarget))
			.Done (_ =>
				{
					if (this.OnLayoutEditStart != null) {
						this.OnLayoutEditStart (EditTarget);
					}
				})
			.Done(_ =>
				{
					FarmRoot.Instance.StartLayoutBehabiours();
				})
			.Then (_ => FacilityManager.Instance.SwitchLayoutEdit (this.EditTarget))
			.Then (_ => AvatarManager.Instance.SwitchLayoutEdit ())
			.Done (_ => UIManager.Instance.Unlock ())
			.Done (_ => IngameController.Instance.IngameUIRoot.UpdateShopTotalCountIcon())
			.Done (_ => BalloonManager.SuspendObserve())
			.Done (_ => BusinessManager.SuspendObserve())
			.Done (_ => ParadeManager.SuspendObserve())
			.Fail (e => this.EditTarget = null)
			.Fail (e => UIManager.Instance.Unlock ())
			.Disposed (() => UIManager.Instance.Unlock ())
			.AddTo (this);
	}
	/// <summary>
	/// Invoked at the start of ConfirmEndEdit, InterruptEndEdit, ConfirmSaveLayout,
	/// ToggleEditOneTouch and AllPutback.
	/// </summary>
	public Action onTapPanelUI;
	/// <summary>
	/// Raised with the edited model once weeds are cleared, before facilities switch to edit mode.
	/// </summary>
	public Action<Model.LayoutModel> OnLayoutEditStart;
	/// <summary>
	/// Raised from EndEdit with the model just edited, after EditTarget has been set to null.
	/// </summary>
	public Action<Model.LayoutModel> OnLayoutEditEnd;

	/// <summary>
	/// Handed to LayoutThumbnail in Initialize to capture layout thumbnails.
	/// </summary>
	[SerializeField]
	private Camera captureCamera;

	private UniPromise.Promise<Unit> ConfirmWeeds(Model.LayoutModel model)
	{
		Deferred<Unit> deferred = new Deferred<Unit>();
		bool hasDisturbWeeds = false;

		List<int> disturbWeedIds = this.SearchDisturbWeedIds(model);
		hasDisturbWeeds = disturbWeedIds.Count != 0;

		if(hasDisturbWeeds)
		{
            deferred.Resolve(Unit.Default);
		}
		else
		{
			deferred.Resolve(Unit.Default);
		}

		return deferred;
	}

    /// <summary>
    /// The returned promise stays pending until the player answers the window. Agreeing spends
    /// crystals through the window's apply callback, bulk-removes the weeds, shows the reward
    /// window with the weed count, then resolves; declining rejects with CancelException, which
    /// aborts StartEdit or ChangeLayout.
    /// </summary>
    private UniPromise.Promise<Unit> RemoveWeeds(Model.LayoutModel model)
    {
        UniPromise.Deferred<Unit> deferred = new UniPromise.Deferred<Unit>();

        List<int> disturbWeedIds = this.SearchDisturbWeedIds(model);
        // Cost scales with the weed count: 3 overlapping weeds at an obstacleRemoveCost of 5 need
        // 15 crystals.
        int needCrystal = disturbWeedIds.Count * Game.Config.Price.obstacleRemoveCost;

        if (needCrystal <= 0)
        {
            deferred.Resolve(Unit.Default);
        }

        var message = Localization.Get("Layout.DisturbWeed.Butler.Message");
        ButlerUseCrystalWindow butlerUseCrystalWindow;

        if (needCrystal > 0)
        {
            butlerUseCrystalWindow = ButlerUseCrystalWindow.GenerateYesNo(needCrystal, message);
            butlerUseCrystalWindow.onUseCrystal = (applyMethod) =>
            {
                applyMethod(needCrystal, Vector3.zero);
                FarmRoot.Obstacle.BulkRemoveWeeds(disturbWeedIds)
                    .Done(_ =>
                    {
                        var layoutCutWeedsRewardWindow = UIManager.Instance.PresentUI<LayoutCutWeedsRewardWindow>();
                        layoutCutWeedsRewardWindow.Initialize(disturbWeedIds.Count);

                        deferred.Resolve(Unit.Default);
                    })
                    .Fail(e => deferred.Reject(e))
                    .AddTo(this);
            };

            butlerUseCrystalWindow.onCancel = _ =>
            {
                deferred.Reject(new CancelException());
            };
        }
        else
        {
            deferred.Resolve(Unit.Default);
        }

        return deferred;
    }

	/// <summary>
	/// Collects ids of weeds whose grid cell lies inside the footprint of any position in the
	/// model; weeds lacking U or V are skipped.
	/// </summary>
	private List<int> SearchDisturbWeedIds(Model.LayoutModel model)
	{
		List<int> disturbWeedIds = new List<int>();

		foreach (WeedModel weedModel in FarmRoot.Obstacle.Weeds)
		{
			if (!(weedModel.U != null && weedModel.V != null))
			{
				continue;
			}

			GridUV localGridUV = new GridUV((int)weedModel.U, (int)weedModel.V);

			if (model.ExistsPosition(position => IsOverlapped(localGridUV, position)))
			{
				disturbWeedIds.Add(weedModel.Id);
			}
		}

		return disturbWeedIds;
	}

	/// <summary>
	/// The footprint is inclusive: a 2x3 facility at (4,5) covers u 4..5 and v 5..7, so cell (5,7)
	/// overlaps and (6,7) does not. Facing Back swaps the size, so the same facility then covers u
	/// 4..6 and v 5..6.
	/// </summary>
	private bool IsOverlapped(GridUV localUV, LayoutPosition layoutPosition) {
		var mstFacility = Model.MstFacility.FindByID (layoutPosition.mstFacilityId);

		var layoutUV = new GridUV (layoutPosition.u, layoutPosition.v);
		var layoutSizeUV = new GridUV (mstFacility.SizeU, mstFacility.SizeV);
		if (layoutPosition.direction == FacilityModel.Direction.Back) {
			layoutSizeUV.UVSwap ();
		}

		var layoutMinU = layoutUV.u;
		var layoutMinV = layoutUV.v;
		var layoutMaxU = layoutMinU + layoutSizeUV.u - 1;
		var layoutMaxV = layoutMinV + layoutSizeUV.v - 1;

		if (localUV.u < layoutMinU || localUV.u > layoutMaxU) {
			return false;
		}
		if (localUV.v < layoutMinV || localUV.v > layoutMaxV) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Resolves only on OK and does not end the session itself; EndEdit has to follow. A modified
	/// layout or an existing local copy gets the unsaved-changes butler window, whose OK also
	/// deletes the local copy; otherwise the attention window is shown. Cancel rejects with
	/// CancelException.
	/// </summary>
	public UniPromise.Promise<Unit> ConfirmEndEdit ()
	{
		//Red Line対策
		if(onTapPanelUI != null)
			onTapPanelUI();
		
		if (this.EditTarget == null) {
			throw new Exception ("確認対象がいません");
		}

		var deferred = new UniPromise.Deferred<Unit> ();
		if (this.EditTarget.IsModified || existLocalData) {
			var butlerMessage = Localization.Get("Layout.Confirm.Edit.NotSaved");
			AvatarConfirmWindow window = AvatarConfirmWindow.GenerateYesNoAsButler(butlerMessage);
			window.onOK = _ => {
				RemoveLocalData();
				deferred.Resolve (Unit.Default);
			};
			window.onCancel = _ => deferred.Reject (new CancelException ());
		} else {
			var normalMessage = Localization.Get("Layout.Confirm.Edit.Saved");
			var attentionMessage = Localization.Get("Layout.Confirm.Edit.Attention");
			var window = AttentionConfirmWindow.GenerateYesNo(normalMessage, attentionMessage, "AttentionSmallConfirmWindow");
			window.onOK = _ => deferred.Resolve (Unit.Default);
			window.onCancel = _ => deferred.Reject (new CancelException ());
		}
		return deferred;
	}

    /// <summary>
    /// Unlike ConfirmEndEdit, OK here never removes the local copy, so a later StartEdit with
    /// existLocalData true can resume the edit.
    /// </summary>
    public UniPromise.Promise<Unit> InterruptEndEdit()
    {
        //Red Line対策
        if (onTapPanelUI != null)
            onTapPanelUI();

        if (this.EditTarget == null)
        {
            throw new Exception("確認対象がいません");
        }

        var deferred = new UniPromise.Deferred<Unit>();

		var butlerMessage = Localization.Get("Layout.Confirm.Save.LocalData");
		AvatarConfirmWindow window = AvatarConfirmWindow.GenerateYesNoAsButler(butlerMessage);
		window.onOK = _ => deferred.Resolve(Unit.Default);
		window.onCancel = _ => deferred.Reject(new CancelException());

        return deferred;
    }

    /// <summary>
    /// The target is captured before onSuccess nulls EditTarget, so both OnLayoutEditEnd and the
    /// returned promise get the edited model.
    /// </summary>
    public UniPromise.Promise<Model.LayoutModel> EndEdit ()
	{
		if (this.EditTarget == null) {
			throw new Exception ("編集対象がいません");
		}
		
		this.EditOneTouch = false;

		var target = this.EditTarget;
		target.ForceInactiveIfDummy ();

		UIManager.Instance.Lock (UIManager.LockType.Normal);
		Action onSuccess = delegate () {
			this.EditTarget.ClearDetail();
			this.EditTarget = null;
			if (this.OnLayoutEditEnd != null) {
				this.OnLayoutEditEnd (target);
			}
			IngameController.Instance.IngameUIRoot.UpdateShopTotalCountIcon();
            IngameController.Instance.IngameUIRoot.Shop.UpdateMenuItem();
		};
		Action onFinally = delegate () {
			UIManager.Instance.Unlock ();
		};
		// Reloads stored and on-territory facilities into the user, reloads the cart, rebuilds the
		// farm and resumes the observers suspended by StartEdit. onSuccess runs before onFinally,
		// so the UI stays locked while end listeners run.
		return FacilityModel.StoredAndOnTerritory ()
			.Done (f => Game.User.Overwrite (f))
			.Then (_ => IngameController.Instance.ReloadShoppingCart ())
			.Then (_ => FarmRoot.Instance.SwitchUserData(Game.User))
			.Done (_ => BalloonManager.ResumeObserve())
			.Done (_ => BusinessManager.ResumeObserve())
			.Done (_ => ParadeManager.ResumeObserve())
			.Done (_ => onSuccess())
			.Done (_ => onFinally())
			.Fail (e => onFinally())
			.Disposed (() => onFinally ())
			.Select(_ => target)
			.AddTo (this);
	}

	/// <summary>
	/// When the layout counts as active but still needs facilities placed, an already rejected
	/// promise carrying a localized message is returned instead of a window.
	/// </summary>
	public UniPromise.Promise<Unit> ConfirmSaveLayout ()
	{
		//Red Line対策
		if(onTapPanelUI != null)
			onTapPanelUI();
		
		if (this.EditTarget == null) {
			throw new Exception ("保存対象がいません");
		}
		if (this.IsEditActiveLayout && this.EditTarget.NeedPut) {
			return new UniPromise.RejectedPromise<Unit> (new Exception (Localization.Get ("Layout.Save.Reject.NotActivatable")));
		}

		var deferred = new UniPromise.Deferred<Unit> ();
		var window = ConfirmWindow.GenerateYesNo (Localization.Get ("Layout.Confirm.Save"), null);
		window.onOK = _ => deferred.Resolve (Unit.Default);
		window.onCancel = _ => deferred.Reject (new CancelException ());
		return deferred;
	}
	/// <summary>
	/// After the server save, a thumbnail is taken at the current camera position under the layout
	/// number and the local copy is dropped, since the edit is now persisted.
	/// </summary>
	public UniPromise.Promise<Unit> SaveLayoutEdit ()
	{
		if (this.EditTarget == null) {
			throw new Exception ("保存対象がありません");
		}
		return this.EditTarget.Save ()
			.Done (_ => this.Thumbnail.Save (this.EditTarget.LayoutNumber, IngameCamera.Instance.Camera.transform.position))
            .Done(_ => RemoveLocalData())
			.AddTo (this);
	}

	/// <summary>
	/// Loads the target's detail, deals with overlapping weeds (which may prompt and cancel), then
	/// activates it; onFinally clears the detail and unlocks on success, failure or disposal.
	/// </summary>
	public UniPromise.Promise<Unit> ChangeLayout (int layoutNumber)
	{
		var target = this.Layouts.Find (l => l.LayoutNumber == layoutNumber);
		if (target == null) {
			throw new Exception ("編集対象がありません");
		}

		UIManager.Instance.Lock (UIManager.LockType.Normal);
		Action onFinally = delegate () {
			target.ClearDetail ();
			target.ForceInactiveIfDummy ();
			UIManager.Instance.Unlock ();
		};
		return target.Detail ()
			.Then(_ => this.ConfirmWeeds (target))
			.Then(_ => this.RemoveWeeds (target))
			.Then (_ => this.ActiveLayout (layoutNumber))
			.Done (_ => onFinally ())
			.Fail (_ => onFinally ())
			.Disposed (() => onFinally ())
			.AddTo (this);
	}

	/// <summary>
	/// Activation is followed by an environment fetch, which RefreshScene uses to restart and
	/// reload the scene.
	/// </summary>
	private UniPromise.Promise<Unit> ActiveLayout (int layoutNumber)
	{
		return Model.LayoutModel.Activate (this.Layouts, layoutNumber)
			.Then (_ => Api.GameApi.Environment().Select(d => new Model.Env(d)))
			.Done (env => this.RefreshScene (env))
			.AsUnit ()
			.AddTo (this);
	}
	/// <summary>
	/// Saves the layout's detail unchanged and captures its thumbnail from the start camera
	/// position rather than the current one.
	/// </summary>
	public UniPromise.Promise<Unit> FirstSave (int layoutNumber)
	{
		var target = this.Layouts.Find (l => l.LayoutNumber == layoutNumber);
		if (target == null) {
			throw new Exception ("編集対象がありません");
		}

		UIManager.Instance.Lock (UIManager.LockType.Normal);
		Action onFinally = delegate () {
			target.ClearDetail ();
			target.ForceInactiveIfDummy ();
			UIManager.Instance.Unlock ();
		};
		return target.Detail ()
			.Then (_ => target.Save ())
			.Then (_ => this.Thumbnail.Save (target.LayoutNumber, IngameController.Instance.startCameraPos))
			.Done (_ => onFinally ())
			.Fail (_ => onFinally ())
			.Disposed (() => onFinally ())
			.AddTo (this);
	}

	private void RefreshScene (Model.Env env)
	{
		var serverTime = env.ServerTime;
		if (GameTimeHelper.CheckCheat (serverTime, 15) || Game.Mst.Revision != env.LatestMstRevision) {
			IngameController.Instance.RestartAndReload();
		} else {
			IngameController.Instance.RestartAndReload();
		}
	}

	/// <summary>
	/// Both layouts must already be in Layouts; the thumbnail is copied only after the server copy
	/// succeeds.
	/// </summary>
	public UniPromise.Promise<Unit> Copy (int fromNumber, int toNumber)
	{
		var fromLayout = this.Layouts.Find (l => l.LayoutNumber == fromNumber);
		var toLayout = this.Layouts.Find (l => l.LayoutNumber == toNumber);
		if (fromLayout == null) {
			throw new Exception ("コピー元がいません");
		}
		if (toLayout == null) {
			throw new Exception ("コピー先がいません");
		}
		return fromLayout.CopyTo (toLayout)
			.Done (_ => this.Thumbnail.Copy (fromNumber, toNumber))
			.AddTo (this);
	}

	public void ToggleEditOneTouch ()
	{
		if(onTapPanelUI != null)
			onTapPanelUI();
		
		this.EditOneTouch = !this.EditOneTouch;
	}

	/// <summary>
	/// Objects that are not facilities are ignored. Stock is updated, which may save local data,
	/// before the facility is removed from the field; the effect plays only when inScreen is true.
	/// </summary>
	public void Putback (FieldObject fieldObj, bool inScreen = true)
	{
		var facility = fieldObj as FacilityBase;
		if (facility == null) {
			return;
		}
		IngameController.Instance.IngameUIRoot.UpdateShopCountIcon(facility.MstData);
		this.UpdateStock (facility.Model.Id, facility.Model.mstFacilityId);
		
		FacilityManager.Instance.RemoveFromField (facility);
		if (inScreen) {
			facility.PlayPutbackEffect ();
		}
		facility.Remove ();
	}
	/// <summary>
	/// Each flag selects a facility category to collect; the work runs as a coroutine, so this
	/// returns at once.
	/// </summary>
	public void AllPutback (bool plowAndStockFarm, bool manufacturer, bool tree, bool deco)
	{
		//Red Line対策
		if(onTapPanelUI != null)
			onTapPanelUI();
		
		this.StartCoroutine (this.AllPutbackRoutine (plowAndStockFarm, manufacturer, tree, deco));
	}

	/// <summary>
	/// Targets are ordered by their projection onto the screen diagonal, measured from the world
	/// point under screen origin, so put-backs sweep across the view; on a 1920x1080 screen the
	/// direction is about (0.87, 0.49, 0). The list is then split into visible and off-screen
	/// objects.
	/// </summary>
	private IEnumerator AllPutbackRoutine (bool plowAndStockFarm, bool manufacturer, bool tree,	bool deco)
	{
		UIManager.Instance.Lock (UIManager.LockType.Transparent);

		List<FieldObject> targets = FacilityManager.Instance.CollectLayoutAllPutbackTargets(
			plowAndStockFarm, manufacturer, tree, deco)
			.Select(f => (FieldObject)f)
			.ToList();

		yield return new WaitForSeconds(0.5f);

		Vector3 basePos = IngameCamera.Instance.Camera.ScreenToWorldPoint(Vector3.zero);
		Vector3 screenBottomCorner = new Vector3(Screen.width,Screen.height);
		Vector3 dir = screenBottomCorner.normalized;
		targets = targets
			.OrderBy(t => LengthFromBasePos(t, basePos, dir))
			.ToList();

		yield return null;

		List<FieldObject> inScreenTargets = new List<FieldObject>();
		List<FieldObject> outScreenTargets = new List<FieldObject>();
		for (int i = 0; i < targets.Count; i++)
		{
			FieldObject target = targets[i];
			if (InScreen(target))
			{
				inScreenTargets.Add(target);
			}
			else
			{
				outScreenTargets.Add(target);
			}
		}
		yield return null;
		UIManager.Instance.Unlock();

		// Both flags are set before the two coroutines start: the visible routine waits on the
		// first, and the second stops UpdatePosition and UpdateStock from saving after every item
		// until the single save at the end.
		isOutScreenAllPutBackFinished = false;

		isAllPutBacking = true;

		StartCoroutine(InScreenPutbackRoutine(inScreenTargets));
		StartCoroutine(OutScreenPutbackRoutine(outScreenTargets));
	}

	private bool isOutScreenAllPutBackFinished = false;
	private bool isAllPutBacking = false;
	/// <summary>
	/// The delay per item falls from 0.1s at 10 or fewer items toward one frame at 100: with 55
	/// items t is 0.5, and at 60 fps the delay is about 0.058s. At 100 or more it yields a single
	/// frame per item. Afterwards it waits under a normal lock for the off-screen routine, then
	/// clears isAllPutBacking and saves locally once.
	/// </summary>
	private IEnumerator InScreenPutbackRoutine(List<FieldObject> inScreenTargets)
	{
		float minWait = 1.0f/Application.targetFrameRate;

		int inScreenCount = inScreenTargets.Count();
		float t = Mathf.InverseLerp(10,100,inScreenCount);
		WaitForSeconds wait = new WaitForSeconds(Mathf.Lerp(0.1f,minWait,t));

		UIManager.Instance.Lock(UIManager.LockType.Transparent);

		foreach (FieldObject target in inScreenTargets)
		{
			Putback(target);

			if (inScreenCount >= 100)
			{
				yield return null;
			}
			else
			{
				yield return wait;
			}
		}

		UIManager.Instance.Unlock();

		if(!isOutScreenAllPutBackFinished)
		{
			UIManager.Instance.Lock(UIManager.LockType.Normal);

			while (!isOutScreenAllPutBackFinished)
				yield return null;

			UIManager.Instance.Unlock();
		}

		isAllPutBacking = false;
		SaveLocalData();
	}

	/// <summary>
	/// Puts back without effects and yields one frame after every 10 items: count climbs to 9
	/// without yielding, and the 10th put-back finds 8 &lt; 9, resets count and yields.
	/// </summary>
	private IEnumerator OutScreenPutbackRoutine(List<FieldObject> outScreenTargets)
	{
		int maxDeleteCount = 8;

		int count = 0;

		foreach (FieldObject target in outScreenTargets)
		{
			Putback(target,false);

			if (maxDeleteCount < count)
			{
				count = 0;
				yield return null;
			}
			else
			{
				count++;
			}
		}

		isOutScreenAllPutBackFinished = true;
	}

	/// <summary>
	/// Tile objects are measured from their center point, others from their transform; the result
	/// is the signed distance along the projection vector.
	/// </summary>
	private float LengthFromBasePos(FieldObject fieldObj, Vector3 basePos, Vector3 projection)
	{
		Vector3 pos = fieldObj is TileObject ?
			((TileObject)fieldObj).GetCenterPoint() : fieldObj.transform.position;

		return Vector3.Dot(pos - basePos,projection);
	}

	/// <summary>
	/// Checks only viewport x and y within 0..1 inclusive; depth is not checked.
	/// </summary>
	private bool InScreen(FieldObject fieldObj)
	{
		Vector3 pos = fieldObj is TileObject ?
			((TileObject)fieldObj).GetCenterPoint() : fieldObj.transform.position;

		Vector3 clipPos = IngameCamera.Instance.Camera.WorldToViewportPoint(pos);
		if (clipPos.x < 0)
		{
			return false;
		}
		if (clipPos.x > 1)
		{
			return false;
		}
		if (clipPos.y < 0)
		{
			return false;
		}
		if (clipPos.y > 1)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// After the server expands, capacity is raised locally, AvailableCount refreshed and a blank
	/// model appended to the end of Layouts without re-sorting.
	/// </summary>
	public UniPromise.Promise<Unit> Expand (int layoutNumber)
	{
		return Model.LayoutModel.Expand (layoutNumber)
			.Done (_ => Game.User.IncrementLayoutCapacity ())
			.Done (_ => this.RefreshAvailableCount ())
			.Done (_ => this.Layouts.Add (new Model.LayoutModel (layoutNumber)))
			.AddTo (this)
			.AsUnit ();
	}

	private void RefreshAvailableCount ()
	{
		this.AvailableCount = Game.User.LayoutCapacity;
	}

    /// <summary>
    /// Needs an active EditTarget. The stored-facility entry with the same master id gets the
    /// current game time, and the local copy is saved unless an all-putback is running.
    /// </summary>
    public void UpdatePosition(int facilityId, int mstFacilityId, int u, int v, FacilityModel.Direction direction)
    {
        EditTarget.UpdatePosition(facilityId, mstFacilityId, u, v, direction);

        StoredFacilityModel storeFacility = Game.User.StoredFacilities.Find(s => s.mstFacilityId == mstFacilityId);
        if (storeFacility != null)
            storeFacility.updatedAt = GameTime.Now;

        if(!isAllPutBacking)
            SaveLocalData();
    }

    public void UpdateStock(int facilityId, int mstFacilityId)
    {
        EditTarget.UpdateStock(facilityId, mstFacilityId);

        StoredFacilityModel storeFacility = Game.User.StoredFacilities.Find(s => s.mstFacilityId == mstFacilityId);
        if (storeFacility != null)
            storeFacility.updatedAt = GameTime.Now;

        if (!isAllPutBacking)
            SaveLocalData();
    }

    /// <summary>
    /// The interrupt button is shown only when a local copy exists and the edited layout is active.
    /// </summary>
    public void SaveLocalData()
    {
        localDataController.Save(EditTarget);

        LayoutEditPanel layoutEditPanel = IngameController.Instance.IngameUIRoot.IngamePanel.LayoutEdit;
        layoutEditPanel.SetInterruptButton(existLocalData && EditTarget.Active);
    }

    public void RemoveLocalData()
    {
        localDataController.Remove();

        LayoutEditPanel layoutEditPanel = IngameController.Instance.IngameUIRoot.IngamePanel.LayoutEdit;
        layoutEditPanel.SetInterruptButton(false);
    }

}
