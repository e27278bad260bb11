/*
 * Models a field object that covers a rectangle of tiles on the territory grid. It derives its
 * world corners and centre from its base tile and size, assigns depth (z) values, and hosts avatar
 * controls. Awake offsets the z of its deep, middle and shallow child objects, and CalculateZOrder
 * turns a world position into a z by its signed offset from one edge of the footprint. Avatars are
 * attached through LinkAvatar, which reuses or creates one control per avatar id in
 * avatarControls, and are detached through UnlinkAvatar. Restore rebuilds avatars through empty
 * virtual hooks that subclasses fill in.
 */
using System.Collections.Generic;
using UnityEngine;
using ZaldeTia;

public abstract class TileObject : FieldObject
{
	#region  Property
	public TerritoryAttribute GridAttribute { get; set; }

	#endregion  Property

	/// <summary>
	/// Child objects whose local z gets deepZOrder added in Awake; middleObjects and shallowObjects
	/// get middleZOrder and shallowZOrder in the same way.
	/// </summary>
	[SerializeField]
	protected List<GameObject> deepObjects = new List<GameObject>();

	[SerializeField]
	protected List<GameObject> middleObjects = new List<GameObject>();

	[SerializeField]
	protected List<GameObject> shallowObjects = new List<GameObject>();

	/// <summary>
	/// Walkable tiles given relative to this object's grid point, which is the form IsWalkable
	/// compares against.
	/// </summary>
	[SerializeField]
	protected List<GridUV> walkableLocalTile = new List<GridUV>();

	/// <summary>
	/// Controls currently linked to this tile; index 0 is treated as the main avatar.
	/// </summary>
	protected List<AvatarControl> avatarControls = new List<AvatarControl>();

	/// <summary>
	/// Tolerance used by CalculateZOrder for the slope test and the degenerate-edge test.
	/// </summary>
	private const float epsilon = 0.001f;

	// Zオーダーは -100, 0 の間に下駄を履かせて配置する.
	public const float maxZOrder = 0.0f;
	public const float middleZOrder = -50.0f;
	public const float minZOrder = -100.0f;

	/// <summary>
	/// Deep children are pushed to positive z and shallow ones to -99, one step inside minZOrder.
	/// </summary>
	protected const float deepZOrder = 50.0f;
	protected const float shallowZOrder = -99.0f;

	public const float deepestZOrder = 100.0f;

	protected const float defaultAvatarDelaySeconds = 2.0f;

	public virtual GridUV GetGridSize() { return GridUV.one; }
	public virtual bool IsCaster { get { return false; } }
	public virtual bool IsReceiver { get { return false; } }

	#region UnityEvent.

	/// <summary>
	/// InitializeLocalZOrder adds the offsets to the children's current local z, so running it a
	/// second time would shift them again.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		VerifyObjects();
		InitializeLocalZOrder();
	}

	public virtual void Start()
	{
		UpdateOrders();
	}

	#endregion UnityEvent.

	#region Grid, Grid座標系の場合は, worldに依存しないGridのu, vベクトルに沿っている.
	/// <summary>
	/// Returns size.u × size.v grid points, starting at the base point. The default 1×1 size yields
	/// only the base point, and a zero size yields an empty list.
	/// </summary>
	public virtual List<GridUV> GetUVList()
	{
		List<GridUV> uvlist = new List<GridUV>();
		GridUV o = GetGridPoint();
		GridUV s = GetGridSize();

		for (int u = 0; u < s.u; ++u)
		{
			for (int v = 0; v < s.v; ++v)
			{
				GridUV tile = new GridUV(u, v);
				uvlist.Add(o + tile);
			}
		}
		return uvlist;
	}
	#endregion Grid

	#region HitTest Priority, 同じレイヤの中で, 推移律を成り立たない場合に, 優先度を取る方法を指定する.
	// 通常, 前後関係のZで判定うる.
	// ですが, Territory内部で扱うならば, Zが前後関係とは無関係なので, 手動で比較関数を作る必要があります.
	// Tileの場合は, 前後関係が重要になるので後ろのほうが優先度が高くなります. -Zが大きいものを優先する.
	// 他のものは現時点無効.
	public override int RaycastPriority(List<GameObject> hitObjs)
	{
		// Negating the base priority reverses whatever ordering the base class produces.
		return -1 * base.RaycastPriority(hitObjs);
	}
	#endregion HitTest Priority

	#region World座標系, Gridの点が整数値というわけではない. Regionに乗っているかどうか.
	public override Vector3 GroundPoint { get { return GetCenterPoint(); } }

	// object_baseGridPointではなく, 対象のcenterGridPointをとる場合は, 全域complexしか存在し得ないので, そこについても外部で記述する.
	public Vector3 GetCenterPoint()
	{
		return CalculateCenter();
	}

	public Vector3 GetTopPoint()
	{
		return transform.position;
	}

	/// <summary>
	/// Starts from the top point (transform.position) and adds the full extent along both axes. For
	/// a 3×2 object, that is the top point shifted two tiles along u and one tile along v.
	/// </summary>
	public Vector3 GetBottomPoint()
	{
		Vector3 bottomPosition = transform.position;

		Vector3 leftVector = CalculateLeft() - bottomPosition;
		Vector3 rightVector = CalculateRight() - bottomPosition;

		bottomPosition += leftVector + rightVector;

		return bottomPosition;
	}

	protected Vector3 CalculateGridPosition(Vector3 pos)
	{
		float z = pos.z;

		// Takes the centre of this object's base tile, moves it by AdjustGridBaseVector, and keeps
		// the z of the input position.
		Vector3 centerPosition = FarmRoot.Territory.Tiles.TileCenter(GetGridPoint());
		// center座標をずらしてGridの同じマスにFieldObjectのbaseが出力されるようにする.
		Vector3 gridBasePosition = centerPosition + AdjustGridBaseVector();
		gridBasePosition.z = z;

		return gridBasePosition;
	}

	// z軸を除くサイズを計算する.
	protected Vector3 CalculateCenter()
	{
		// For a 1×1 object, left, right and bottom are all the same point, so the centre equals
		// transform.position. For 3×2, the centre is bottom plus one tile along u plus half a tile
		// along v.
		Vector3 left = CalculateLeft();
		Vector3 right = CalculateRight();

		Vector3 bottom = transform.position;
		Vector3 leftV = 0.5f * (left - bottom);
		Vector3 rightV = 0.5f * (right - bottom);

		Vector3 center = bottom + leftV + rightV;

		return center;
	}

	private Vector3 CalculateLeft()
	{
		// Takes the last tile along u, which is base u + size.u − 1; CalculateRight does the same
		// along v.
		GridUV leftGridPoint = FarmRoot.Territory.Tiles.WorldToUV(transform.position);
		leftGridPoint.u += GetGridSize().u - 1;
		return FarmRoot.Territory.Tiles.UVToWorld(leftGridPoint);
	}

	private Vector3 CalculateRight()
	{
		GridUV rightGridPoint = FarmRoot.Territory.Tiles.WorldToUV(transform.position);
		rightGridPoint.v += GetGridSize().v - 1;
		return FarmRoot.Territory.Tiles.UVToWorld(rightGridPoint);
	}

	public static Vector3 AdjustGridBaseVector()
	{
		Vector3 lengthU = FarmRoot.Territory.Tiles.TileLength * FarmRoot.Territory.Tiles.AxisU;
		Vector3 lengthV = FarmRoot.Territory.Tiles.TileLength * FarmRoot.Territory.Tiles.AxisV;

		// Moves 0.495 rather than 0.5 of a tile along both axes, so the point stops just short of
		// the cell corner and stays inside the same cell.
		Vector3 adjustLength = (lengthU + lengthV) * 0.495f;
		return -1.0f * adjustLength;
	}

	protected void AdjustGridPosition()
	{
		Vector3 pos = CalculateGridPosition(transform.position);
		transform.position = pos;
	}

	public override float CalculateZ(FieldObject child)
	{
		return CalculateZOrder(child.transform.position, false);
	}

	// Regionの線分から見てどちら側にあるか, World座標系で行う. Content座標系でも, Zオーダーはworldに定義する.
	public float CalculateZOrder(Vector3 pos, bool adjustCenter)
	{
		// 線分の傾きを計算
		GridUV baseUV = FarmRoot.Territory.Tiles.WorldToUV(transform.position);
		GridUV sizeUV = GetGridSize();

		return CalculateZOrder(pos, baseUV, sizeUV, adjustCenter);
	}

	public static float CalculateZOrder(Vector3 pos, GridUV baseUV, GridUV sizeUV, bool adjustCenter)
	{
		// P1 is the top of the base tile, P2 is P1 plus the footprint's u extent, and LH is P1
		// plus its v extent. The edge tested is the segment P2–LH.
		Vector3 calcureP1 = FarmRoot.Territory.Tiles.TileTop(baseUV);
		Vector3 differU = FarmRoot.Territory.Tiles.TileLength * sizeUV.u * FarmRoot.Territory.Tiles.AxisU;
		Vector3 differV = FarmRoot.Territory.Tiles.TileLength * sizeUV.v * FarmRoot.Territory.Tiles.AxisV;

		Vector3 calculateP2 = calcureP1 + differU;
		Vector3 calculateLH = calcureP1 + differV;

		// 線分AB, 頂点 two(u ,v)
		float icline = 0.0f;
		// A slope is computed only when LH lies right of P2 by more than epsilon; otherwise the
		// slope stays 0 and the edge is treated as horizontal.
		if (calculateLH.x - calculateP2.x > epsilon)
		{
			icline = (calculateLH.y - calculateP2.y) / (calculateLH.x - calculateP2.x);
		}

		Vector3 relativePos = pos - calculateP2;
		// posから線分への垂線AP
		float posoffset = relativePos.y - icline * relativePos.x;

		// HLの距離と範囲
		relativePos = calcureP1 - calculateP2;
		// P1's own offset from the edge is the scale. If it is not above the edge by more than
		// epsilon, the result falls back to one of the two extremes.
		float lhoffset = relativePos.y - icline * relativePos.x;
		if (lhoffset < epsilon) {
			// 傾きが 90 ~ 270.
			if (posoffset >= 0.0f)
			{
				// 奥
				return maxZOrder;
			}
			else
			{
				// 手前
				return minZOrder;
			}
		}

		// halfLimit = −50 − (−99) = 49 and distance starts at −50. An area of 0 (on the edge)
		// gives −50, an area of 1 (as far as P1) gives −1, and an area of −1 gives −99. The result
		// is not clamped.
		float halfLimit = middleZOrder - shallowZOrder;
		float distance = shallowZOrder + halfLimit;

		float area = posoffset / lhoffset;
		distance += area * halfLimit;

		if (adjustCenter)
		{
			// Keeps z out of the band near −50 when adjustCenter is true. For example, −49.5
			// becomes −49, and both −50 and −50.5 become −51.
			if (distance > middleZOrder && distance < (middleZOrder + 1.0f))
			{
				distance = middleZOrder + 1.0f;
			}
			if ((distance <= middleZOrder) && distance > (middleZOrder - 1.0f))
			{
				distance = middleZOrder - 1.0f;
			}
		}

		return distance;
	}

	// GridObject専用, そのオフセットを計算する.
	private void InitializeLocalZOrder()
	{
		AddZOrder(deepObjects, deepZOrder);
		AddZOrder(middleObjects, middleZOrder);
		AddZOrder(shallowObjects, shallowZOrder);
	}

	private void AddZOrder(List<GameObject> objects, float zOrder)
	{
		foreach (var objs in objects)
		{
			Vector3 localPos = objs.transform.localPosition;
			// The sum is clamped to [−100, 50]. A deep child at local z 10 ends at 50, and a
			// shallow child at z 0 ends at −99.
			localPos.z = Mathf.Clamp(localPos.z + zOrder, minZOrder, deepZOrder);
			objs.transform.localPosition = localPos;
		}
	}
	#endregion World座標系, Gridの点が整数値というわけではない.

	public List<SpriteRenderer> GetBgSprites()
	{
		// Returns a new list, so callers can change it without altering bgSprites.
		return new List<SpriteRenderer>(bgSprites);
	}

	// ゾーンのマス目に対して, 行ける場所かどうか.
	// ゾーン内での座標用.
	public bool IsWalkable(GridUV worldUV)
	{
		// Converts to local coordinates first. With a grid point of (5,5), the query (6,5) becomes
		// (1,0). Negative offsets, or an empty walkable list, give false.
		GridUV localUV = worldUV - GetGridPoint();

		if (localUV.u < 0 || localUV.v < 0)
		{
			return false;
		}

		return walkableLocalTile.Exists((uv) => uv == localUV);
	}

	// タップアニメーションが終了したときのコールバック関数
	public virtual void OnEndTapAnimation(AnimatorStateInfo previous, AnimatorStateInfo current) {}

	protected virtual GridUV GetLocalUV(GridUV original)
	{
		return original;
	}

	#region Avatar
	public AvatarControl BelongMainAvatar
	{
		get
		{
			if (avatarControls.Count == 0)
			{
				return null;
			}
			else
			{
				return avatarControls[0];
			}
		}
	}

	public List<AvatarControl> AvatarControls
	{
		get
		{
			// Returns the live list rather than a copy, so changes made by callers affect linking.
			return avatarControls;
		}
	}

	// エントランスのタイルを返す
	// controlは将来的に複数のエントランスを持つときに出力エントランスを特定するのに使います.
	public virtual GridUV GetEntranceTile(AvatarControl control)
	{
		// フィールド上のエントランスコンポーネントを検索して取得する.
		AreaEntrance entrance = GetComponent<AreaEntrance>();
		// With no AreaEntrance, the entrance is the base tile. Otherwise it is the first local
		// entrance tile, passed through GetLocalUV (identity here) and added to the base tile.
		if (entrance == null)
		{
			return GetGridPoint();
		}

		return GetGridPoint() + GetLocalUV(entrance.LocalTiles[0]);
	}

	public virtual Path2D GetEntranceLocalPath(AvatarControl control)
	{
		AreaEntrance entrance = GetComponent<AreaEntrance>();
		// Returns null when there is no entrance, no path list, or an empty path list; otherwise
		// it wraps the first path.
		if (entrance == null)
		{
			return null;
		}

		if (entrance.LocalPathes == null)
		{
			return null;
		}
		else if (entrance.LocalPathes.Count <= 0)
		{
			return null;
		}

		return new Path2D(entrance.LocalPathes[0]);
	}

	public class RestoreAvatarParameter
	{
		public RestoreAvatarParameter(Vector2 position, Vector2 scale, float alpha = 1.0f)
		{
			Position = position;
			Scale = scale;
			Alpha = alpha;
		}

		/// <summary>
		/// Same as the other constructor, with Scale fixed to Vector2.one.
		/// </summary>
		public RestoreAvatarParameter(Vector2 position, float alpha = 1.0f)
		{
			Position = position;
			Scale = Vector2.one;
			Alpha = alpha;
		}

		public Vector2 Position { get; private set; }
		public Vector2 Scale { get; private set; }
		public float Alpha { get; private set; }
	}

	/// <summary>
	/// タイルオブジェクトに保存されているアバターを復元する
	/// </summary>
	/// <param name="layoutEdit">真であればレイアウト編集向けの復元になる</param>
	public void Restore(bool layoutEdit = false)
	{
		if (layoutEdit)
		{
			// Iterates over a copy because UnlinkAvatar removes from avatarControls, and changing
			// a list inside its own foreach throws. Each control is then destroyed before the
			// slots and layout-edit state are rebuilt.
			var copied = new List<AvatarControl>(avatarControls);
			foreach (var control in copied)
			{
				UnlinkAvatar(control, true);
				AvatarManager.Avatars.DestroyControl(control);
			}

			RestoreSlots();
			RestoreLayoutEdit();
		}
		else
		{
			// Outside layout edit, existing controls are kept and only the slot and working hooks
			// run.
			RestoreSlots();
			RestoreWorking();
		}
	}

	protected virtual void RestoreSlots()
	{
	}

	protected virtual void RestoreWorking()
	{
	}

	protected virtual void RestoreLayoutEdit()
	{
	}

	public virtual RestoreAvatarParameter GetRestoreAvatarParameter(AvatarControl control)
	{
		Vector2 position;
		Path2D path = GetEntranceLocalPath(control);
		// A path needs at least two points to be used, and its first point is converted from local
		// to world space. Otherwise, including when the path has exactly one point, the avatar
		// starts at the centre of the entrance tile.
		if (path != null && path.Count > 1)
		{
			position = transform.TransformPoint(path[0]);
		}
		else
		{
			position = FarmRoot.Territory.Tiles.TileCenter(GetEntranceTile(control));
		}

		return new RestoreAvatarParameter(position, 1.0f);
	}

	// アバターを一人リンクする.
	protected virtual AvatarControl LinkAvatar(AvatarModel avatar, bool restore, string overrideAnime = null, float delaySeconds = 0.0f)
	{
		// A null avatar links nothing. Otherwise an existing control with the same id is reused,
		// and the control's back reference is set to this tile.
		if (avatar == null)
		{
			return null;
		}

		AvatarControl control = AppearAvatarControl(avatar, overrideAnime, restore, delaySeconds);
		control.TileObject = this;

		return control;
	}

	// アバターを一人リンクを解除する.
	public virtual void UnlinkAvatar(AvatarControl control, bool immediate = false, float delaySeconds = 0.0f)
	{
		if (!avatarControls.Contains(control))
		{
			return;
		}

		// LeaveAvatar only acts on controls still in avatarControls, so the removal has to come
		// after it; otherwise the return-to-start walk would be skipped.
		control.TileObject = null;
		control.ResetAnimator();
		control.CleaningTransform();

		LeaveAvatar(control, immediate, delaySeconds);
		avatarControls.Remove(control);
	}

	protected AvatarControl AppearAvatarControl(AvatarModel avatar, string overrideAnime, bool restore, float delaySeconds)
	{
		bool justCreate;
		AvatarControl control = GetOrCreateAvatarControl(avatar, out justCreate);

		// リセット
		control.CleaningTransform();

		// キャラクターの向きを調節する.
		if (!string.IsNullOrEmpty(overrideAnime))
		{
			control.OverrideAnimation(overrideAnime);
		}

		// Only a newly created control is moved. restore places it directly with PutToTarget, and
		// otherwise GoToTarget plays the walk after delaySeconds. Reused controls only get the
		// transform reset and the optional animation override.
		if (justCreate)
		{
			if (restore)
			{
				PutToTarget(control);
			}
			else
			{
				GoToTarget(control, delaySeconds);
			}
		}

		return control;
	}

	/// <summary>
	/// :AvatarControlを目的地まで移動させる.
	/// </summary>
	/// <param name="control">AvatarControl.</param>
	protected virtual void PutToTarget(AvatarControl control)
	{ 
		control.PutToTarget(this);
	}

	/// <summary>
	/// アバターを目的地まで移動させるアニメーションを再生, AvatorControlの初期配置にも利用する.
	/// </summary>
	/// <param name="control">AvatarControl.</param>
	protected virtual void GoToTarget(AvatarControl control, float delaySeconds)
	{
		control.GoToTarget(this, delaySeconds);
	}

	private AvatarControl GetOrCreateAvatarControl(AvatarModel avatar, out bool create)
	{
		// Matches by avatar id. New controls are appended, so the first linked avatar remains
		// BelongMainAvatar.
		AvatarControl controlInstance = avatarControls.Find((a) => a.Id == avatar.id);
		create = (controlInstance == null);
		if (create)
		{
			controlInstance = AvatarManager.Avatars.GenerateControl(avatar);
			avatarControls.Add(controlInstance);
		}
		return controlInstance;
	}

	protected void LeaveAvatar(AvatarControl control, bool immediate, float delaySeconds = 0.0f)
	{
		if (!avatarControls.Contains(control))
		{
			return;
		}

		// Walkingを終了させる.
		control.ReturnToStartPoint(this, immediate, delaySeconds);
	}
	#endregion Avatar


	// タイルがタップされたときにオーバーライドできる関数. アバターを持っているときに処理をしたければ AvatarControl.Belongingを用いる.
	public virtual void OnAvatarTap(bool isHome) {}


	#region Verify
	private void VerifyObjects()
	{
	}
	#endregion Verify
}
