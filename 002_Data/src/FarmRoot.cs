/*
 * Acts as the farm scene's singleton root. It holds the scene's serialized controllers and effect
 * parameters and exposes them, mostly through static properties that read the singleton instance.
 * SingleAwake initializes the territory first, and Initialize then builds obstacles, untapped land
 * and fixed objects from loaded data. Put and Remove keep placed objects parented under
 * per-category child objects, registered with the territory, and tracked in a list of layout
 * behaviours. SwitchLayoutEdit and SwitchUserData chain facility and avatar reloads and tell every
 * tracked behaviour to start or end layout editing, while CommandableAvatar records which avatar
 * the player currently controls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniPromise;

/// <summary>
/// 農場のシーンルート
/// </summary>
public class FarmRoot : SingletonBehaviour<FarmRoot>
{
	[SerializeField]
	private TerritoryController territoryController;

	[SerializeField]
	private UntappedLandController untappedLandController;

	[SerializeField]
	private ObstacleController obstacleController;

	[SerializeField]
	private FarmFixedObjects fixedObjects;

	[SerializeField]
	private FarmParadeGuide paradeGuide;

	[SerializeField]
	private BoxCollider moveArea;

	[SerializeField]
	private BoxCollider wideMoveArea;

	[SerializeField]
	private TapVibrateEffect.Parameter tapEffectParameter;

	[SerializeField]
	private MoveBlinkEffect.Parameter moveEffectParameter;

	/// <summary>
	/// Holds objects handed to either Put overload, cast to ILayoutBehaviour. The cast yields null
	/// for objects that do not implement it, so the list can hold one null entry, which
	/// StartLayoutBehabiours and EndLayoutBehabiours strip before iterating.
	/// </summary>
	private List<ILayoutBehaviour> behaviours = new List<ILayoutBehaviour>();

	/// <summary>
	/// タイルマスターコンポーネント
	/// </summary>
	public static TerritoryController Territory {
		get {
			// Every static accessor goes through the singleton instance, so they only work while a
			// FarmRoot exists in the scene.
			return SingletonBehaviour<FarmRoot>.Instance.territoryController;
		}
	}

	/// <summary>
	/// 未開拓地マスタコンポーネント
	/// </summary>
	public static UntappedLandController UntappedLand {
		get {
			return SingletonBehaviour<FarmRoot>.Instance.untappedLandController;
		}
	}

	/// <summary>
	/// 障害物マスターコンポーネント
	/// </summary>
	public static ObstacleController Obstacle {
		get {
			return SingletonBehaviour<FarmRoot>.Instance.obstacleController;
		}
	}

	/// <summary>
	/// 動かせない施設やビューポートレイヤーなど
	/// </summary>
	/// <value>The fixed objects.</value>
	public static FarmFixedObjects FixedObjects {
		get {
			return SingletonBehaviour<FarmRoot>.Instance.fixedObjects;
		}
	}

	/// <summary>
	/// パレードのガイドとなるコントローラコンポーネント
	/// </summary>
	public static FarmParadeGuide ParadeGuide {
		get {
			return SingletonBehaviour<FarmRoot>.Instance.paradeGuide;
		}
	}

	public BoxCollider MoveArea {
		get {
			return this.moveArea;
		}
	}

	public BoxCollider WideMoveArea {
		get {
			return this.wideMoveArea;
		}
	}

	public TapVibrateEffect.Parameter TapEffectParameter {
		get {
			return this.tapEffectParameter;
		}
	}

	public MoveBlinkEffect.Parameter MoveEffectParameter {
		get {
			return this.moveEffectParameter;
		}
	}

	/// <summary>
	/// AvatarManager.Avatarsから取得してきます
	/// </summary>
	public AvatarControl CommandableAvatar {
		get;
		private set;
	}

	/// <summary>
	/// SingletonBehaviours内からのAwakeCall
	/// 他の初期化に先立ってこのタイミングで初期化される
	/// </summary>
	public override void SingleAwake ()
	{
		// Territory is set up here, ahead of Initialize, because ObstacleController.Initialize
		// converts obstacle grid positions through FarmRoot.Territory.Tiles.
		this.territoryController.Initialize ();
		this.InitializeDebug ();
	}

	/// <summary>
	/// 読み込んだデータからの初期化処理
	/// </summary>
	public void Initialize (List<Model.RemovedObstacle> removedObstacles, List<WeedModel> weeds, List<TappedLandModel> tappedLands)
	{
		// Obstacle placement goes through Put, which registers each spawned obstacle with the
		// territory controller initialized in SingleAwake.
		this.obstacleController.Initialize (removedObstacles, weeds);
		this.untappedLandController.Initialize (tappedLands);
		this.fixedObjects.PutExtraObjects ();
		this.fixedObjects.PutRoulette ();

		this.fixedObjects.GetUniversity ().Initialize ();
	}

	/// <summary>
	/// HomeおよびNeighborシーンで1回ずつ呼ばれる
	/// </summary>
	public void AppearFamilyHead ()
	{
		// Looks up an existing avatar by the family head's id; when FindByID returns null, the
		// next line generates a new family head instead.
		this.CommandableAvatar = AvatarManager.Avatars.FindByID (SingletonBehaviour<AvatarManager>.Instance.FamilyHead.id.Value);
		this.CommandableAvatar = this.CommandableAvatar ?? AvatarManager.Avatars.GenerateFamilyHead ();
	}

	/// <summary>
	/// Guestシーンで1回呼ばれる
	/// </summary>
	public void AppearGuest ()
	{
		this.CommandableAvatar = AvatarManager.Avatars.GenerateGuest (SceneContext.visitingAvatar);
	}

	/// <summary>
	/// 家長を交代する
	/// </summary>
	/// <param name="control">家長に任命するAvatarControl</param>
	public void ChangeFamilyHead (AvatarControl control)
	{
		// Null is accepted and clears the commandable avatar, as SwitchLayoutEdit does; the game
		// object is renamed only for a real avatar.
		this.CommandableAvatar = control;

		if (this.CommandableAvatar != null) {
			this.CommandableAvatar.gameObject.name = "FamilyHead";
		}
	}

	/// <summary>
	/// オブジェクトを独自管理すべきものとして登録する
	/// 建物設置時などに
	/// </summary>
	/// <param name="tileObj">Tile object.</param>
	public void Put (TileObject tileObj)
	{
		// Calling Remove first makes Put repeatable. An object already placed is unparented,
		// unregistered and dropped from the list, then parented, registered and added again, so it
		// is never registered twice.
		this.Remove (tileObj);
		this.Reparent (tileObj);
		this.territoryController.Register (tileObj);
		AvatarManager.Avatars.NoticeTileObjectPut (tileObj);

		ILayoutBehaviour layoutBehaviour = tileObj as ILayoutBehaviour;

		// The Contains check keeps each behaviour in the list once, even when Put runs repeatedly
		// for the same object.
		if (!this.behaviours.Contains (layoutBehaviour)) {
			this.behaviours.Add (layoutBehaviour);
		}
	}

	/// <summary>
	/// オブジェクトを独自管理すべきものから解除する
	/// 建物販売時などに
	/// </summary>
	/// <param name="tileObj">Tile object.</param>
	public void Remove (TileObject tileObj)
	{
		// Parent is cleared to null, so a removed object sits at the scene root until it is put
		// again.
		this.Unparent (tileObj);
		this.territoryController.Unregister (tileObj);

		ILayoutBehaviour layoutBehaviour = tileObj as ILayoutBehaviour;

		if (this.behaviours.Contains (layoutBehaviour)) {
			this.behaviours.Remove (layoutBehaviour);
		}
	}

	/// <summary>
	/// エフェクト等のフィールドオブジェクトを登録
	/// </summary>
	/// <param name="fieldObj">Field object.</param>
	public void Put (FieldObject fieldObj)
	{
		// Unlike the TileObject overload, this one does not register with the territory or notify
		// avatars; it only parents and tracks the object.
		this.Reparent (fieldObj);
		ILayoutBehaviour layoutBehaviour = fieldObj as ILayoutBehaviour;

		if (!this.behaviours.Contains (layoutBehaviour)) {
			this.behaviours.Add (layoutBehaviour);
		}
	}

	/// <summary>
	/// このルートオブジェクトの子としてオブジェクトを生成する
	/// 割り振ったほうがトラブルが減ると思ったので
	/// </summary>
	/// <returns>The instantiate.</returns>
	/// <param name="source">Source.</param>
	public T Instantiate<T> (GameObject source)
		where T : Component
	{
		// The copy is created under this root, then any FieldObject on it is moved into its
		// category child; the return value is null when the prefab has no T component.
		GameObject obj = Util.InstantiateTo (this.gameObject, source);
		FieldObject fieldObject = obj.GetComponent<FieldObject> ();

		if (fieldObject != null) {
			this.Reparent (fieldObject);
		}

		return obj.GetComponent<T> ();
	}

	/// <summary>
	/// このルートオブジェクトの子としてインスタンスを生成する
	/// 割り振ったほうがトラブルが減ると思ったので
	/// </summary>
	/// <returns>The instantiate.</returns>
	/// <param name="source">Source.</param>
	public T Instantiate<T> (Prefab prefab) where T : Component
	{
		return this.Instantiate<T> (prefab.gameObject);
	}

	/// <summary>
	/// オブジェクトを種類ごとに適した場所に親子付けする
	/// </summary>
	/// <param name="fieldObj">Field object.</param>
	private void Reparent (FieldObject fieldObj)
	{
		GameObject parent = this.GetParent (fieldObj);
		fieldObj.transform.parent = parent.transform;
	}

	/// <summary>
	/// オブジェクトの親子付けを解除する
	/// </summary>
	/// <param name="fieldObj">Field object.</param>
	private void Unparent (FieldObject fieldObj)
	{
		fieldObj.transform.parent = null;
	}

	/// <summary>
	/// オブジェクトの種類に応じた親を取得する
	/// </summary>
	/// <param name="fieldObj">Field object.</param>
	private GameObject GetParent (FieldObject fieldObj)
	{
		// Types are tested in order and the first match wins. Both parade types share the Parades
		// child, and any unlisted FieldObject lands in Others, so the initial value is always
		// replaced.
		GameObject parent = this.gameObject;

		if (fieldObj is FacilityBase) {
			parent = this.GetParent ("Facilities");
		} else if (fieldObj is ObstacleObject) {
			parent = this.GetParent ("Obstacles");
		} else if (fieldObj is AvatarControl) {
			parent = this.GetParent ("Avatars");
		} else if (fieldObj is ParadeAvatarControl) {
			parent = this.GetParent ("Parades");
		} else if (fieldObj is ParadeTroops) {
			parent = this.GetParent ("Parades");
		} else if (fieldObj is UntappedLandBlock) {
			parent = this.GetParent ("UntappedLands");
		} else {
			parent = this.GetParent ("Others");
		}
			
		return parent;
	}

	/// <summary>
	/// カテゴリ名に対応する親オブジェクトを取得する 
	/// </summary>
	/// <returns>The parent.</returns>
	/// <param name="name">Name.</param>
	private GameObject GetParent (string name)
	{
		// Transform.Find looks only at direct children by name. A missing category child is
		// created and attached under this root, so later calls find it instead of creating
		// another.
		Transform parentTrans = this.transform.Find (name);

		if (parentTrans == null) {
			GameObject newObj = new GameObject (name);

			Util.Reparent (this.gameObject, newObj);

			return newObj;
		}

		return parentTrans.gameObject;
	}

	/// <summary>
	/// レイアウトをロードして編集状態にする
	/// </summary>
	/// <returns>The layout edit.</returns>
	/// <param name="target">Target.</param>
	public Promise<UniRx.Unit> SwitchLayoutEdit (Model.LayoutModel target)
	{
		// Tracked behaviours enter layout editing before the facility manager loads the target
		// layout.
		this.StartLayoutBehabiours ();

		// Runs the facility layout, then the avatar layout, then clears the commandable avatar;
		// AsUnit reduces the result to a Unit promise.
		return SingletonBehaviour<FacilityManager>.Instance.SwitchLayoutEdit (target)
			.Then (_ => SingletonBehaviour<AvatarManager>.Instance.SwitchLayoutEdit ())
			.Done (_ => this.ChangeFamilyHead (null))
			.AsUnit ();
	}

	/// <summary>
	/// ユーザーデータをロードして反映する
	/// </summary>
	/// <returns>The user data.</returns>
	/// <param name="user">User.</param>
	public Promise<UniRx.Unit> SwitchUserData (UserModel user)
	{
		// The reverse of SwitchLayoutEdit. Facilities and avatars reload from the user, the family
		// head reappears through AppearFamilyHead, and only then do tracked behaviours leave
		// layout editing.
		return SingletonBehaviour<FacilityManager>.Instance.SwitchUserData (user)
			.Then (_ => SingletonBehaviour<AvatarManager>.Instance.SwitchUserData (user))
			.Done (_ => this.AppearFamilyHead ())
			.Done (_ => this.EndLayoutBehabiours ())
			.AsUnit ();
	}

	public void StartLayoutBehabiours ()
	{
		this.behaviours.RemoveAll (b => b == null);

		// Iterating a copy lets a behaviour call Put or Remove during StartLayoutEdit without
		// changing the list being enumerated, which would make foreach throw.
		List<ILayoutBehaviour> copies = new List<ILayoutBehaviour> (this.behaviours);

		foreach (ILayoutBehaviour behaviour in copies) {
			behaviour.StartLayoutEdit ();
		}
	}

	public void EndLayoutBehabiours ()
	{
		this.behaviours.RemoveAll (b => b == null);

		// Copied for the same reason as in StartLayoutBehabiours, since EndLayoutEdit may also
		// change the tracked list.
		List<ILayoutBehaviour> copies = new List<ILayoutBehaviour> (this.behaviours);

		foreach (ILayoutBehaviour behaviour in copies) {
			behaviour.EndLayoutEdit ();
		}
	}

	/// <summary>
	/// デバッグ用パス描画器のアクティブ状態
	/// </summary>
	/// <value><c>true</c> if debug path rendering; otherwise, <c>false</c>.</value>
	public bool DebugPathTracerFlag {
		get {
			return false;
		}
		set {
		}
	}

	private void InitializeDebug ()
	{
	}
}
