/*
 * Represents a pooled tree or stone on the farm grid that the player can tap and remove. Each
 * spawn resets the removal flags, snaps the object to the grid and briefly runs its animator in
 * Idle before disabling it. On the home farm a tap opens a destruction dialog through the tutorial
 * manager; choosing removal spends one owned tool or, with none, asks to spend crystals. Removal
 * plays the cut animation, unregisters from FarmRoot at once and grants drops when the server
 * answers. The object returns to the pool only after both the server result and the animation end
 * have arrived.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UniPromise;
using PathologicalGames;
using PoolManagerExtention;

/// <summary>
/// 障害物
/// </summary>
public class ObstacleObject : TileObject
{
	protected Model.MstObstacle mstObstacle;

	protected DestructionDialog dialog;

	[SerializeField]
	protected string diamondOpneSe = "se_common_open";

	[SerializeField]
	private Animator animator;

	/// <summary>
	/// This flag and playedRemoveAnime together decide when WaitForRemove despawns the object. Both
	/// are reset on each spawn because instances are reused from the pool.
	/// </summary>
	protected bool sentRemove = false;

	protected bool playedRemoveAnime = false;

	public string tapSe = string.Empty;

	/// <summary>
	/// Empty override, so the base Start logic does not run for obstacles.
	/// </summary>
	public override void Start ()
	{
	}

	protected void OnSpawned ()
	{
		sentRemove = false;
		playedRemoveAnime = false;
		// Reset runs over the next frames, while the collider is re-enabled and the position
		// snapped right away.
		this.StartCoroutine (Reset ());
		this.gameObject.GetComponent<PolygonCollider2D> ().SetEnabled (true);
		this.transform.position = CalculateGridPosition (this.transform.position);

		foreach (var swingTree in this.gameObject.GetComponentsInChildren<SwingTree> (true)) {
			swingTree.Initialize ();
		}

		UpdateOrders ();
	}

	protected IEnumerator Reset ()
	{
		// For one frame the animator runs even when culled, so the Idle pose is applied. It then
		// switches culling mode, and a frame later it is disabled until PlayCutAnimation enables
		// it again.
		this.animator.enabled = true;
		this.animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
		this.animator.Play ("Idle");

		yield return null;

		this.animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;

		yield return null;

		this.animator.enabled = false;
	}

	protected virtual void OnDespawned ()
	{
		// Cleared so a reused instance carries no master data or dialog from its previous use.
		mstObstacle = null;
		this.dialog = null;
	}

	void Despawn ()
	{
		var pool = PoolManager.Pools ["ObstaclePool"];

		pool.DespawnReparent (transform);
	}
	/// <summary>
	/// マスター更新
	/// </summary>
	/// <param name="mst">Mst.</param>
	public void Initialize (Model.MstObstacle mst)
	{
		mstObstacle = mst;

		// IsFont selects front or back layering.
		if (mst.IsFont) {
			this.SetFront ();
		} else {
			this.SetBack ();
		}
	}
	/// <summary>
	/// タップ時
	/// </summary>
	/// <param name="isHome">If set to <c>true</c> is home.</param>
	public override void OnTap (bool isHome)
	{
		base.OnTap (isHome);

		if (this.tapSe != string.Empty) {
			SoundManager.Instance.PlaySound (this.tapSe);
		}

		// The tap sound plays everywhere, but only the home farm opens the dialog.
		if (isHome) {
			this.OpenDestructionDialog ();
		}
	}

	private void OpenDestructionDialog ()
	{
		// No dialog opens while an untapped-land block covers this tile or once the removal
		// animation has finished.
		if (IsPiledUntappedBlock ()) {
			return;
		}
		if (this.playedRemoveAnime) {
			return;
		}
		SingletonBehaviour<TutorialManager>.Instance.Insert (SupplementalTutorialModel.Categories.GetExclusionTool, (() => {
			// Any existing blink effect is destroyed immediately, so exactly one is attached while
			// the dialog is open.
			var moveEffect = gameObject.GetComponent<MoveBlinkEffect> ();
			if (moveEffect != null) {
				DestroyImmediate (moveEffect);
			}
			moveEffect = gameObject.AddComponent<MoveBlinkEffect> ();
			moveEffect.Play (SingletonBehaviour<FarmRoot>.Instance.MoveEffectParameter);

			ItemModel toolItem = Game.User.Items.FindByMstID (mstObstacle.MstItemId);
		
			this.dialog = DestructionDialog.Generate (this.gameObject, ToolTipPosition ());
			this.dialog.SetToolItem (toolItem);
			this.dialog.SetOnSelectListener (this.Remove);
			this.dialog.OnClose = (() => {
				// The object may already be destroyed when the dialog closes, so the Unity null
				// check guards the effect cleanup.
				if (this == null) {
					return;
				}

				if (moveEffect != null) {
					Destroy (moveEffect);
				}
			});
		}), true);
	}

	private bool IsPiledUntappedBlock ()
	{
		// True only when this tile's attribute exists and has an untapped block on it.
		if (this.GridAttribute == null) {
			return false;
		}
		TerritoryAttribute info = this.GridAttribute;
		if (info == null) {
			return false;
		}
		if (info.UntappedBlock == null) {
			return false;
		}
		return true;
	}

	virtual protected bool Remove (GameObject gameObject)
	{

		var item = Game.User.Items.FindByMstID (mstObstacle.MstItemId);
		int needCrystal = Game.Config.Price.obstacleRemoveCost;
		// A held tool is consumed and removal starts immediately with no crystal apply method.
		// Otherwise removal waits until the player confirms crystal use in the window.
		if (item.amount > 0) {
			item.DecreaseAmount (1);
			RemoveCommon (Model.RemovedObstacle.Remove (mstObstacle), needCrystal, null);
		} else {
			//Effecterで結果がイレギュラーになることもあるため、相殺されるよう共通化
			SoundManager.Instance.PlaySound (this.diamondOpneSe);
			string message = Localization.Get ("Obstacle.UseDiamondWindow.Message");
			var confirmWindow = UseDiamondWindow.Generate (message, needCrystal, Localization.Get ("Obstacle.UseDiamondWindow.OK"), Localization.Get ("Obstacle.UseDiamondWindow.Cancel"), Localization.Get ("Obstacle.UseDiamondWindow.NoticeMessage"));
			confirmWindow.onUseCrystal = ((Action<int,Vector3> applyMethod) => {
				RemoveCommon (Model.RemovedObstacle.AlchemizeRemove (mstObstacle), needCrystal, applyMethod);
			});
		}

		// Always returns false, whichever path ran.
		return false;
	}

	void RemoveCommon (Promise<Model.RemovedObstacle> promise, int needCrystal, Action<int,Vector3> applyMethod)
	{
		// Taken before the object is unregistered; the same screen point is used for the rank
		// point and the drop icons.
		Vector3 pos = SingletonBehaviour<IconLauncher>.Instance.WorldToUIPoint (this.transform);

		IngameController.Instance.AddRankPoint (1, pos);

		string sename = this.mstObstacle.IsStone ? "se_etc_stone_crash" : "se_etc_wood_cut";
		SoundManager.Instance.PlaySoundImmediate (sename);


		this.PlayCutAnimation ();
		if (this.dialog != null) {
			this.dialog.Close ();
		}

		// Unregistered at once, before the server answers, so the territory drops this obstacle
		// while the request is pending.
		SingletonBehaviour<FarmRoot>.Instance.Remove (this);
		// On success, the crystal cost is applied if this was the crystal path, drops are granted,
		// the removal is recorded, and sentRemove lets WaitForRemove proceed. If the promise never
		// succeeds, the object is not despawned.
		promise.Done (model => {
			if (applyMethod != null) {
				applyMethod ((int)needCrystal, Vector3.zero);
			}

			// The drop id comes from the server result; when it is missing, no drop is granted.
			var mstObstacleDrop = model.MstObstacleDropId != null ? Game.Mst.ObstacleDrops.FetchById (model.MstObstacleDropId.Value) : null;
			this.GainDropItem (mstObstacleDrop, pos);

			FarmRoot.Obstacle.AddRemovedObstacleModel (model);
			this.sentRemove = true;
		}).AddTo (this);

		var animationControl = this.GetComponent<AnimationControl> ();

		// Without an AnimationControl, the animation is treated as finished immediately.
		if (animationControl != null) {
			animationControl.onDestroyDeadTree = OnPlayedRemoveAnimation;
		} else {
			this.OnPlayedRemoveAnimation ();
		}


		StartCoroutine (WaitForRemove ());
	}

	protected void GainDropItem (Model.MstObstacleDrop mstObstacleDrop, Vector3 pos)
	{
		if (mstObstacleDrop == null) {
			return;
		}

		// Crystal and money are each added only when set; an item drop always grants exactly one
		// of that item.
		if (mstObstacleDrop.Crystal != null) {
			Game.User.Crystal += mstObstacleDrop.Crystal.GetValueOrDefault ();
			SingletonBehaviour<IconLauncher>.Instance.CreateHomingCrystalIcon (pos, mstObstacleDrop.Crystal.GetValueOrDefault ());
		}
		if (mstObstacleDrop.Money != null) {
			Game.User.Money += mstObstacleDrop.Money.GetValueOrDefault ();
			SingletonBehaviour<IconLauncher>.Instance.CreateHomingMoneyIcon (pos, mstObstacleDrop.Money.GetValueOrDefault ());
		}
		if (mstObstacleDrop.MstItemId != null) {
			var amount = 1;
			var mstItem = Game.Mst.Items.FetchById (mstObstacleDrop.MstItemId.Value);
			IngameController.Instance.ObtainItemWithHomingIcon (mstItem, amount, pos);
		}
	}

	protected void OnPlayedRemoveAnimation ()
	{
		this.playedRemoveAnime = true;
	}

	protected IEnumerator WaitForRemove ()
	{
		while (!(this.sentRemove && this.playedRemoveAnime)) {
			yield return null;
		}

		this.Despawn ();
	}

	protected void PlayCutAnimation ()
	{
		// The animator must be re-enabled because Reset left it disabled; the collider is turned
		// off so the obstacle cannot be tapped again.
		this.animator.enabled = true;
		this.animator.Play ("Cut");
		var collider = this.gameObject.GetComponent<PolygonCollider2D> ();
		collider.SetEnabled (false);
	}

	/// <summary>
	/// Empty override, so no tap-animation follow-up runs for obstacles.
	/// </summary>
	public override void OnEndTapAnimation (AnimatorStateInfo previous, AnimatorStateInfo current)
	{
	}
}
