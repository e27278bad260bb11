/*
 * Shows a facility as an NGUI overlay leaf and runs the avatars working at it. Initialize records
 * a base z for each sprite and avatar position, moves the whole tree onto the NGUI layer, measures
 * the displayed corners and starts the Working animation; LateUpdate then rewrites those z values
 * every frame and respreads the ones above zero. Restore fills the avatar slots with workers or
 * mannequins, makes a control for each and parents it under an avatar position, and Start hands
 * existing controls the facility's avatar animation.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Coroutine = System.Collections.IEnumerator;

public class NGUIFacility : NGUIOverlapLeaf
{
	const string layerName = "NGUI";
	/// <summary>
	/// Each frame every depth target is pushed back by this amount, and the targets still above it
	/// are spread in steps of it divided by their count.
	/// </summary>
	const float jackUp = -0.1f;

	private Model.MstFacility mstFacility;
	private Animator childAnimator;
	private AvatarModel[] playingAvatars;
	private GameObject[] avatarPositions;
	private DynamicAvatarAnimation avatarAnimation;

	/// <summary>
	/// 表示上の施設の角 (左下、左上、右上、右下の順）
	/// </summary>
	private List<Vector3> localCorners = new List<Vector3>();

	/// <summary>
	/// 管理下のNGUIAvatarControl
	/// </summary>
	private List<NGUIAvatarControl> controls = new List<NGUIAvatarControl>();

	/// <summary>
	/// 深度調整対象と調整パラメータ
	/// </summary>
	private Dictionary<GameObject, float> depthDict = new Dictionary<GameObject, float>();

	/// <summary>
	/// z軸調整時の調整対象
	/// </summary>
	private List<GameObject> depthAdujustTargets = new List<GameObject>();

	/// <summary>
	/// Reads corners in the order UpdateLocalCorners writes them: top-right x minus top-left x, and
	/// below top-left y minus bottom-left y; Initialize must run first.
	/// </summary>
	public float Width {
		get {
			Vector3 lt = localCorners[2];
			return lt.x - localCorners[1].x;
		}
	}

	public float Height {
		get {
			Vector3 rt = localCorners[1];
			return rt.y - localCorners[0].y;
		}
	}

	public List<Vector3> WorldCorners {
		get {
			var cachedTransform = this.transform;
			return localCorners.Select(c => cachedTransform.TransformPoint(c)).ToList();
		}
	}

	public Vector3 WorldCenter {
		get {
			var corners = WorldCorners;
			// Corners (0,0), (0,10), (20,10) give (10,5); z stays 0.
			return 0.5f * new Vector3 (corners [2].x + corners [1].x, corners [1].y + corners [0].y);
		}
	}

	private bool IsPlayable {
		get {
			if (playingAvatars == null) {
				return false;
			}
			// Without an AreaEntrance the array is never created, so Restore does nothing.
			return playingAvatars.Length > controls.Count;
		}
	}
	public void Initialize(FacilityBase facility, Model.MstFacility mstFacility)
	{
		this.mstFacility = mstFacility;

		// 表示のためだけの仕事場の場合へavatarPositionsをダミー初期化しておく
		this.avatarPositions = new GameObject[0];
		if (facility != null) {
			foreach (var spr in facility.GetBgSprites()) {
				// Background sprites keep z plus 100, since the ContainsKey check below skips keys
				// already recorded.
				depthDict.Add(spr.gameObject, spr.transform.localPosition.z + 100f);		
			}
		}


		// FacilityがActionDecorationなら後加工
		if (facility is ActionDecorationFacility) {
			InitializeForActionDecoration(facility as ActionDecorationFacility);
		}
		// Inactive children count too; each target not yet in depthDict records its current local
		// z as the value LateUpdate restores.
		var sprites = new List<SpriteRenderer>(gameObject.GetComponentsInChildren<SpriteRenderer> (true));
		depthAdujustTargets.AddRange(sprites.Select(s => s.gameObject).ToList());
		depthAdujustTargets.AddRange(avatarPositions);

		foreach (var target in depthAdujustTargets) {
			if (depthDict.ContainsKey(target)) {
				continue;
			}
			depthDict.Add(target, target.transform.localPosition.z);
		}

		// 自分で再生するAnimatorを記録しておく
		// スクリプトによる操作対象はこのanimatorのみ
		childAnimator = transform.GetChild(0).GetComponent<Animator>();

		// An Animator without a controller is destroyed here, leaving childAnimator null for
		// StartWorkingAnimation.
		AnimatorOptimize();

		LayerMask nguiLayer = LayerMask.NameToLayer(layerName);
		// このノード以下のすべてのレイヤをNGUIに変更する
		Util.ScanTree(
			gameObject,
			g => {
				g.layer = nguiLayer;
			});

		// 表示上の値を取っておく
		UpdateLocalCorners();

		// デフォの作業開始モーションを先にやっておく
		StartWorkingAnimation();
	}

	/// <summary>
	/// ActionDecorationFacilityから自身の初期化に必要な情報を取得する
	/// </summary>
	/// <param name="actionDeco">Action deco.</param>
	private void InitializeForActionDecoration(ActionDecorationFacility actionDeco)
	{
		AreaEntrance areaEntrance = gameObject.GetComponent<AreaEntrance> ();
		if (areaEntrance != null) {
			// One slot per AreaEntrance local tile; LinkAvatar fills the null slots.
			this.playingAvatars = new AvatarModel[areaEntrance.LocalTiles.Length];
		}

		// アバター位置
		var prefabProperty = gameObject.GetComponent<DecoFacilityProperty>();
		if (prefabProperty.avatarPositions.Length > 0) {
			this.avatarPositions = prefabProperty.avatarPositions;
		}
		InitializeAvatarPositions();

		// アバター動作
		this.avatarAnimation = actionDeco.AvatarAnimation;
	}

	/// <summary>
	/// アバター位置を初期化する
	/// </summary>
	private void InitializeAvatarPositions()
	{
		PathWithDirection verProp = gameObject.GetComponent<PathWithDirection> ();
		// widgetOffset shifts each position as if this widget stood at the centre of tile (0,0),
		// so CalculateZOrder gets a grid-relative point with the facility's master size.
		Vector2 tileCenterOffset = FarmRoot.Territory.Tiles.TileCenter (new GridUV (0, 0)) + TileObject.AdjustGridBaseVector();
		GridUV staticUV = new GridUV (0, 0);
		GridUV gridSize = new GridUV (mstFacility.SizeU, mstFacility.SizeV);
		Vector3 widgetOffset = tileCenterOffset - (Vector2)this.transform.position;

		// 配置座標の初期化
		for (int i = 0; i < avatarPositions.Length; ++i) {
			GameObject avatarPos = avatarPositions [i];

			// 手前オブジェクトよ深度を求める
			float zOrder = TileObject.CalculateZOrder (avatarPos.transform.position + widgetOffset, staticUV, gridSize, true);
			// Dictionary.Add needs each avatar position to be a new key.
			depthDict.Add (avatarPos, zOrder);

			// 向きを反転する場合は左右反転を行う
			if (verProp == null || i >= verProp.Count) {
				continue;
			}
			VertexProperty vertex = verProp.GetProperty (i);
			bool isFront = GetAvatarFront (vertex);
			bool isLeft = GetAvatarLeft (vertex);

			if (isFront && isLeft) {
				continue;
			}
			if (!isFront && !isLeft) {
				continue;
			}

			// Only the mixed cases, front facing right or back facing left, negate the local x
			// scale; positions beyond the vertex list keep theirs.
			Vector3 lossyScale = avatarPos.transform.localScale;
			lossyScale.x = -lossyScale.x;
			avatarPos.transform.localScale = lossyScale;
		}
	}

	private void AnimatorOptimize()
	{
		if (this.childAnimator == null) {
			return;
		}

		if (this.childAnimator.runtimeAnimatorController == null) {
			GameObject.Destroy (this.childAnimator);
			this.childAnimator = null;
		}
	}

	/// <summary>
	/// 自身が表示しているスプライトのサイズから、自身の表示上のサイズを割り出す
	/// </summary>
	private void UpdateLocalCorners()
	{
		// A default Bounds is centred on the origin with zero size, so the local origin always
		// lies inside; world-space sprite bounds are brought into local space first.
		Bounds bounds = new Bounds ();
		List<SpriteRenderer> renderers = new List<SpriteRenderer> (gameObject.GetComponentsInChildren<SpriteRenderer> (true));
		foreach (var spr in renderers) {
			bounds.Encapsulate (transform.InverseTransformPoint (spr.bounds.min));
			bounds.Encapsulate (transform.InverseTransformPoint (spr.bounds.max));
		}
		foreach (var avatarPos in avatarPositions) {
			bounds.Encapsulate (GetAvatarDummyBounds(avatarPos));
		}

		Vector3 min = bounds.min, max = bounds.max;
		this.localCorners = new List<Vector3>();

		this.localCorners.Add(new Vector3(min.x, min.y));	// 左下
		this.localCorners.Add(new Vector3(min.x, max.y));	// 左上
		this.localCorners.Add(new Vector3(max.x, max.y));	// 右上
		this.localCorners.Add(new Vector3(max.x, min.y));	// 右下
	}

	/// <summary>
	/// アバタークライアントの表示サイズ計算用にダミー情報を返す
	/// </summary>
	/// <returns>The avatar dummy bounds.</returns>
	/// <param name="avatarPos">Avatar position.</param>
	private Bounds GetAvatarDummyBounds(GameObject avatarPos)
	{
		// A 40 by 40 box centred 60 units up: a position at (10,0) covers x -10 to 30 and y 40 to
		// 80.
		Vector3 center = avatarPos.transform.localPosition + new Vector3 (0, 60f);
		Vector3 size = new Vector3 (40f, 40f);
		return new Bounds (center, size);
	}

	private void StartWorkingAnimation()
	{
		if (this.childAnimator == null) {
			return;
		}

		if (!this.childAnimator.isInitialized) {
			return;
		}

		if (!this.childAnimator.HasState (0, Animator.StringToHash("Working"))) {
			return;
		}

		this.childAnimator.Play ("Working");
	}

	protected override void Start()
	{
		base.Start();

		foreach (var control in controls) {
			control.OverrideAnimation (avatarAnimation);
		}
	}

	protected override void LateUpdate()
	{
		// Each recorded z is written back first so the AdjustDepth shift never builds up;
		// destroyed keys compare equal to null and are skipped.
		foreach (var item in depthDict) {
			if (item.Key == null) {
				continue;
			}

			Transform trans = item.Key.transform;
			Vector3 v = trans.localPosition;
			v.z = item.Value;
			trans.localPosition = v;
		}
		AdjustDepth();

		base.LateUpdate();
	}

	private void AdjustDepth()
	{
		// Targets at 5, 2, 0.5 and -3 become 4.9, 1.9, 0.4 and -3.1; the first three pass the
		// filter and, sorted largest first, get 0, -0.033 and -0.067, while -3.1 stays.
		foreach (GameObject obj in depthAdujustTargets) {
			Vector3 v = obj.transform.localPosition;
			v.z += jackUp;
			obj.transform.localPosition = v;
		}

		List<GameObject> targets = depthAdujustTargets.FindAll (t => t.transform.localPosition.z > jackUp);
		int csize = targets.Count;

		if (csize > 0) {
			targets.Sort((l, r) => {
				return r.transform.localPosition.z.CompareTo(l.transform.localPosition.z);
			});
		
			float adjustRatio = jackUp / csize;
			for (int i = 0; i < csize; ++i) {
				Transform trans = targets[i].transform;
				Vector3 v = trans.localPosition;
				v.z = i * adjustRatio;
				trans.localPosition = v;
			}
		}
	}

	public void Restore()
	{
		if (!IsPlayable) {
			return;
		}
		var avatars = SelectAvatars(playingAvatars.Length);
		foreach (var avatar in avatars) {
			var control = LinkAvatar(avatar);
			SetPlayingAvatar(control);
		}
	}

	private List<AvatarModel> SelectAvatars(int count)
	{
		// Workers are copied, padded with mannequins up to count, shuffled and cut to count: one
		// worker and three slots give that worker plus two mannequins in random order, and more
		// workers than slots give a random subset.
		var avatars = new List<AvatarModel>(AvatarManager.Instance.Workers);
		if (avatars.Count < count) {
			avatars.AddRange(SelectDummyAvatars(count - avatars.Count));
		}
		avatars = avatars.OrderBy(_ => Guid.NewGuid()).ToList();
		return avatars.GetRange(0, count);
	}

	private List<AvatarModel> SelectDummyAvatars(int count)
	{
		var avatars = new List<AvatarModel>();
		for (int i = 0; i < count; ++i) {
			// Gender values 0 and 1 alternate, starting at 0.
			var kind = (i % 2 == 0) ? 0 : 1;
			var gender = (AvatarModel.Gender)kind;
			avatars.Add(DummyAvatarModelFactory.Mannequin(gender));
		}
		return avatars;
	}

	private NGUIAvatarControl LinkAvatar(AvatarModel avatar)
	{
		if (avatar == null) {
			return null;
		}

		// 管理領域に空きがあれば管理下として再生中一覧に記録しておく
		int unusedIndex = Array.FindIndex (playingAvatars, a => a == null);
		if (unusedIndex >= 0) {
			this.playingAvatars[unusedIndex] = avatar;
		}

		// Front-left unless a PathWithDirection supplies the slot's vertex property.
		bool isFront = true;
		bool isLeft = true;
		if (GetComponent<PathWithDirection> () != null) {
			VertexProperty ver = GetVertexProperty(avatar);
			isFront = GetAvatarFront (ver);
			isLeft = GetAvatarLeft (ver);
		}

		NGUIAvatarControl control = AvatarManager.Avatars.GenerateNGUIControl (avatar, this.gameObject);
		// Each added control lowers the free slots IsPlayable counts.
		this.controls.Add (control);

		// 方向を決める
		control.SetDirection (isFront, isLeft);

		// 見た目属性決定
		control.ChangeAnimation(AnimationRequest.Avatar.Working());

		return control;
	}

	/// <summary>
	/// 向きプロパティ値に基づいて、抽象的な前後判定を行う
	/// （向きプロパティの解釈に汎用性を持たせようとするとめちゃくちゃ複雑になるので抽象化を行う）
	/// </summary>
	/// <param name="verProperty">Ver property.</param>
	private bool GetAvatarFront(VertexProperty verProperty)
	{
		// 下向きはありうるので前をしておく
		if (verProperty.vertical == VertexProperty.Vertical.Down) {
			return true;
		}

		// 上向きあるので後ろにしておく
		if (verProperty.vertical == VertexProperty.Vertical.Up) {
			return false;
		}

		// 左右は真正面に向かないので落とし所として「前」にしておく
		return true;
	}

	/// <summary>
	/// 向きプロパティ値に基づいて、抽象的な左右判定を行う
	/// （向きプロパティの解釈に汎用性を持たせようとするとめちゃくちゃ複雑になるので抽象化を行う）
	/// </summary>
	/// <param name="verProperty">Ver property.</param>
	private bool GetAvatarLeft(VertexProperty verProperty)
	{
		// Horizontal values other than Left and Right count as left, matching LinkAvatar's
		// default.
		if (verProperty.horizon == VertexProperty.Horizon.Left) {
			return true;
		}
		if (verProperty.horizon == VertexProperty.Horizon.Right) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// アバターの配置配列とアバターのインデックスから向きプロパティを取得する
	/// </summary>
	private VertexProperty GetVertexProperty(AvatarModel avatar)
	{
		var prop = GetComponent<PathWithDirection> ();
		// 管理外アバターの場合はデフォルト向きを返す
		int index = Array.FindIndex (playingAvatars, a => a == avatar);
		return prop.GetProperty (index);
	}

	/// <summary>
	/// 渡された管理インスタンスを行動空間に配置する
	/// </summary>
	private void SetPlayingAvatar(NGUIAvatarControl control)
	{
		if (avatarPositions.Length <= 0) {
			return;
		}

		// 作業位置は作業人数が管理数を超えていたら最後の枠に置く
		int index = Array.FindIndex (playingAvatars, a => a == control.ModelData);
		// An avatar not found gives -1, which clamps to position 0; with two positions, slot 2
		// goes to position 1.
		index = Mathf.Clamp (index, 0, avatarPositions.Length - 1);
		var targetPos = avatarPositions[index];

		Util.Reparent (targetPos, control.gameObject); 
	}
}
