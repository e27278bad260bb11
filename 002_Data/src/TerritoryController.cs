/*
 * Provides integer grid coordinates, a per-cell record of the tile groups that occupy a cell, and
 * a controller that hands out those records and registers tile objects on them. Initialize must
 * run first, because GetAttribute returns null until the work store exists. Register builds a
 * TileGroup for an object and records the group's first attribute on that object. Unregister uses
 * that stored attribute to find the group again and remove it from every cell it covers.
 * SamplingUV picks a random cell in an area whose attribute passes a predicate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct GridUV
{
	public int u;
	public int v;

	public static GridUV zero = new GridUV(0, 0);
	public static GridUV one = new GridUV(1, 1);

	public GridUV(int uPos, int vPos)
	{
		u = uPos;
		v = vPos;
	}

	/// <summary>
	/// The int casts truncate toward zero, so (2.7f, -1.5f) becomes (2, -1).
	/// </summary>
	public GridUV(float uPos, float vPos) : this((int)uPos, (int)vPos)
	{
	}

	public GridUV(GridUV source) : this(source.u, source.v)
	{
	}

	public override bool Equals(object obj)
	{
		var item = (GridUV)obj;
		return u == item.u && v == item.v;
	}

	public override int GetHashCode() { return 0; }

	public void UVSwap()
	{
		int temp = u;
		u = v;
		v = temp;
	}

	public override String ToString()
	{
		return "(" + u + ", " + v + ")";
	}

	public static explicit operator Vector3(GridUV point)
	{
		return new Vector3(point.u, point.v, 0);
	}

	public static explicit operator Vector2(GridUV point)
	{
		return new Vector2(point.u, point.v);
	}

	public static bool operator ==(GridUV lhs, GridUV rhs) { return lhs.u == rhs.u && lhs.v == rhs.v; }
	public static bool operator !=(GridUV lhs, GridUV rhs) { return !(lhs == rhs); }

	public static GridUV operator *(int a, GridUV uv) { return new GridUV(a * uv.u, a * uv.v); }
	public static GridUV operator *(GridUV uv, int a) { return a * uv; }
	/// <summary>
	/// Integer division is applied to each component and truncates toward zero: (5, -3) / 2 gives
	/// (2, -1).
	/// </summary>
	public static GridUV operator /(GridUV uv, int a) { return new GridUV(uv.u / a, uv.v / a); }

	public static GridUV operator +(GridUV lhs, GridUV rhs) { return new GridUV(lhs.u + rhs.u, lhs.v + rhs.v); }
	/// <summary>
	/// Subtraction is addition of the negated right side: (3, 4) - (1, 1) becomes (3, 4) + (-1,
	/// -1), which is (2, 3).
	/// </summary>
	public static GridUV operator -(GridUV lhs, GridUV rhs) { return lhs + -1 * rhs; }
}

/// <summary>
/// Holds the tile info for one cell and an ordered list of the groups placed on it. The object of
/// the first group is what TileObj and the typed getters report.
/// </summary>
public class TerritoryAttribute
{
	private readonly TerritoryTileInfo tileInfo = default;
	public readonly GridUV point = default;

	/// <summary>
	/// This is null when no group is present. The typed properties below return null when the first
	/// object is of another type.
	/// </summary>
	public TileObject TileObj { get { return groups.Count > 0 ? groups[0].Object : null; } }
	public UntappedLandBlock UntappedBlock { get { return TileObj as UntappedLandBlock; } }
	public FacilityBase Facility { get { return TileObj as FacilityBase; } }
	public ObstacleObject Obstacle { get { return TileObj as ObstacleObject; } }

	private List<TileGroup> groups = new List<TileGroup>();

	public TerritoryAttribute(int u, int v)
	{
		// tileInfo is read once here from the territory tiles and the field is readonly.
		this.tileInfo = FarmRoot.Territory.Tiles[u, v];
		this.point = new GridUV(u, v);

		this.groups.Clear();
	}

	/// <summary>
	/// Returns INVALID when the cell counts as taken for the given target, and otherwise the cell's
	/// own tile type.
	/// </summary>
	public TerritoryTileType GetTileType(TileObject target = null)
	{
		if (AlreadyPut(target)) {
			return TerritoryTileType.INVALID;
		}
		return this.tileInfo.tileType;
	}

	/// <summary>
	/// An empty cell is never taken. With no target, any occupant makes the cell taken. With a
	/// target, the cell stays free if the target is already placed here, if a receiver sits first
	/// and the target is a caster, or if a caster sits last and the target is a receiver.
	/// </summary>
	private bool AlreadyPut(TileObject tileObj)
	{
		if (this.groups.Count <= 0) {
			return false;
		}
		if (tileObj != null) {
			// タイルグループが存在しているならfalseを返す
			if (this.groups.Exists(g => g.Object == tileObj)) {
				return false;
			}
			var target = tileObj;
			// 配置先のタイルが入口（レシーバ）だった場合
			var current = this.groups[0].Object;
			if (current.IsReceiver && target.IsCaster) {
				return false;
			}
			// 配置先のタイルが出口（キャスター）だった場合
			var last = this.groups[this.groups.Count - 1].Object;
			if (last.IsCaster && target.IsReceiver) {
				return false;
			}
		}
		return true;
	}

	public bool IsMovable
	{
		get
		{
			// No target is passed, so any occupied cell reads INVALID here. Only free PLAIN or
			// ROAD cells are movable.
			var type = this.GetTileType();
			if (type == TerritoryTileType.PLAIN) return true;
			if (type == TerritoryTileType.ROAD) return true;
			return false;
		}
	}

	/// <summary>
	/// If the first object is a caster and the new one is a receiver, the new group is appended;
	/// otherwise it goes to the front and becomes TileObj. Example: with caster A present, adding
	/// receiver B gives [A, B], and then adding caster C gives [C, A, B].
	/// </summary>
	public void AddGroup(TileGroup group)
	{
		if (this.groups.Count > 0) {
			var current = this.groups[0].Object;
			var target = group.Object;
			if (current.IsCaster && target.IsReceiver) {
				this.groups.Add(group);
			}
			else {
				this.groups.Insert(0, group);
			}
		}
		else {
			this.groups.Add(group);
		}
	}

	public void RemoveGroup(TileGroup group)
	{
		// RemoveAll drops every entry equal to the group, including duplicates.
		this.groups.RemoveAll(g => g == group);
	}

	public TileGroup FindGroupByObject(TileObject tileObj)
	{
		return this.groups.Find(g => g.Object == tileObj);
	}

	public List<T> CollectObject<T>() where T : TileObject
	{
		var result = new List<T>();
		foreach (var target in this.groups) {
			// The filter uses the runtime type and keeps group order.
			if (target.Object is T) {
				result.Add((target.Object as T));
			 }
		}
		return result;
	}
}

public class TerritoryController : MonoBehaviour
{
	[SerializeField] private TerritoryTileData tileData = default;

	private TerritoryWork territoryWork;
	private TerritoryTiles tiles = null;

	/// <summary>
	/// Returns the cached tiles when they are set, and otherwise builds a new TerritoryTiles from
	/// tileData on that access.
	/// </summary>
	public TerritoryTiles Tiles { get { return tiles ?? new TerritoryTiles(tileData); } }

	public void Initialize()
	{
		DestroyEditMesh();

		territoryWork = new TerritoryWork();

		InitializeDebug();
	}

	public void DestroyEditMesh()
	{
		// The mesh and material references are cleared before each component is destroyed.
		if (this.GetComponent<MeshFilter>() != null) {
			this.GetComponent<MeshFilter>().sharedMesh = null;
			DestroyImmediate(this.GetComponent<MeshFilter>());
		}
		if (this.GetComponent<MeshRenderer>() != null) {
			this.GetComponent<MeshRenderer>().material = null;
			DestroyImmediate(this.GetComponent<MeshRenderer>());
		}
	}

	public TerritoryAttribute GetAttribute(int u, int v)
	{
		if (territoryWork == null) {
			return null;
		}
		return territoryWork.Get(u, v);
	}

	public TerritoryAttribute GetAttribute(GridUV point)
	{
		return this.GetAttribute(point.u, point.v);
	}

	/// <summary>
	/// Scans the half-open rectangle from point up to point + size and skips null attributes. Point
	/// (2, 3) with size (2, 1) visits (2, 3) and (3, 3). A zero or negative size gives an empty
	/// list.
	/// </summary>
	public List<TerritoryAttribute> GetAttributes(GridUV point, GridUV size)
	{
		var attrs = new List<TerritoryAttribute>();

		for (var u = point.u; u < point.u + size.u; u++) {
			for (var v = point.v; v < point.v + size.v; v++) {
				var attr = this.GetAttribute(u, v);
				if (attr != null) {
					attrs.Add(attr);
				}
			}
		}
		return attrs;
	}

	public void Register(TileObject tileObj)
	{
		var group = new TileGroup(tileObj);
		// A group that covers no cells leaves GridAttribute null, and Unregister then ignores the
		// object.
		tileObj.GridAttribute = group.Attributes.Count == 0 ? null : group.Attributes[0];

		if (group.Attributes != null) {
			DebugDrawPoints(group.Attributes);
		}
	}

	public void Unregister(TileObject tileObj)
	{
		var current = tileObj.GridAttribute;
		if (current != null) {
			// Only the group that belongs to this object is taken off each non-null attribute.
			// Other groups on the same cells stay in place.
			var group = current.FindGroupByObject(tileObj);
			foreach (var attr in group.Attributes) {
				if (attr == null) {
					continue;
				}
				attr.RemoveGroup(group);
			}
			tileObj.GridAttribute = null;

			if (group.Attributes != null) {
				DebugDrawPoints(group.Attributes);
			}
		}
	}

	public GridUV SamplingUV(GridUV start, GridUV size, Predicate<TerritoryAttribute> pred)
	{
		var uvs = new List<GridUV>();
		// Cells come from FarmRoot.Territory.Tiles.ForEachTile. A cell without an attribute is
		// skipped before the predicate runs.
		FarmRoot.Territory.Tiles.ForEachTile(start, size, (uv) => {
			var attr = this.GetAttribute(uv);
			if (attr != null) {
				if (pred.Invoke(attr)) {
					uvs.Add(uv);
				}
			}
		});

		if (uvs.Count <= 0) {
			// (-1, -1) marks that no cell matched.
			return new GridUV(-1, -1);
		}

		// The integer overload of Random.Range excludes its maximum, so the index stays within 0
		// to Count - 1.
		return uvs[UnityEngine.Random.Range(0, uvs.Count)];
	}

	#region デバッグ用

	public bool DebugGridFlag { get { return false; } set { } }

	private void InitializeDebug()
	{ }

	private void DebugDrawPoints(List<TerritoryAttribute> attributes)
	{ }

	#endregion
}
