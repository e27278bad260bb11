/*
 * Supplies the parade's layout geometry: member line-up points, the troop route ends, two check
 * lines, the restore point where the route meets the first check line, the wait path, a
 * rectangular return area and the passable row and columns. Grid-based values are converted to
 * world space through FarmRoot.Territory.Tiles, and both route ends are shifted by
 * troopsRouteOffset.
 */
using UnityEngine;
using System.Collections.Generic;
using ZaldeTia;

public class FarmParadeGuide : MonoBehaviour
{
	[SerializeField] private Vector2  membersBasePos;
	[SerializeField] private float    membersDistance;
	[SerializeField] private GridUV   troopsStartPoint;
	[SerializeField] private GridUV   troopsEndPoint;
	[SerializeField] private Vector2  troopsRouteOffset;
	[SerializeField] private Vector2  firstCheckLineStart;
	[SerializeField] private Vector2  secondCheckLineStart;
	[SerializeField] private Path2D   waitPointPath;
	[SerializeField] private Vector2  returnAreaBase;
	[SerializeField] private Vector2  returnAreaSize;
	[SerializeField] private int      impassableV;
	[SerializeField] private List<int> passableUList;

	/// <summary>メンバーの整列開始座標</summary>
	public Vector2 MembersOrigin { get { return membersBasePos; } }
	/// <summary>メンバーの整列方向</summary>
	public Vector2 MembersDirection { get { return FarmRoot.Territory.Tiles.AxisU; } }
	/// <summary>n番目のメンバーの整列座標を取得する</summary>
	public Vector2 GetMembersPoint(int index)
	{
		// Members are spaced evenly along AxisU; with membersDistance 1.5, index 0 is the origin
		// and index 2 is origin + 3 × AxisU.
		var v = index * membersDistance * MembersDirection;
		return MembersOrigin + v;
	}

	/// <summary>隊列パスの開始ポイント</summary>
	public Vector2 TroopsStartPos { get { return (Vector2)FarmRoot.Territory.Tiles.UVToWorld(troopsStartPoint) + troopsRouteOffset; } }
	/// <summary>隊列パスの終了ポイント</summary>
	public Vector2 TroopsEndPos { get { return (Vector2)FarmRoot.Territory.Tiles.UVToWorld(troopsEndPoint) + troopsRouteOffset; } }
	/// <summary>不整列検出ラインの開始ポイント（そこから検出ラインは下方向に伸びる）</summary>
	public Vector2 FirstCheckStart { get { return firstCheckLineStart; } }
	/// <summary>不整列検出ラインの終了ポイント</summary>
	public Vector2 FirstCheckEnd { get { return firstCheckLineStart + (Vector2)(3 * FarmRoot.Territory.Tiles.TileLength * -FarmRoot.Territory.Tiles.AxisV); } }
	/// <summary>不整列再検出ラインの開始ポイント（そこから検出ラインは下方向に伸びる）</summary>
	public Vector2 SecondCheckStart { get { return secondCheckLineStart; } }
	/// <summary>不整列再検出ラインの終了ポイント</summary>
	public Vector2 SecondCheckEnd { get { return secondCheckLineStart + (Vector2)(3 * FarmRoot.Territory.Tiles.TileLength * -FarmRoot.Territory.Tiles.AxisV); } }

	/// <summary>規定人数に達していないパレードの復帰地点</summary>
	public Vector2 RestorePoint
	{
		get
		{
			// 隊列パスの線分式と第一検出ラインの線分式を求め、その交点を返す
			// 直線を求める式は、傾きをaとしてy = a(x - x1) + y1という形
			// a(x - x1) + y1 = b(x - x2) + y2
			// x(a - b) = y2 - y1 + ax1 - bx2
			// x = (y2 - y1 + ax1 - bx2) / (a - b)

			var pA = TroopsStartPos;
			var pB = TroopsEndPos;
			var pC = FirstCheckStart;
			var pD = FirstCheckEnd;
			// a is the route's slope and b the check line's; both must be finite and different for
			// the division below to give a point.
			var a = (pA.y - pB.y) / (pA.x - pB.x);
			var b = (pC.y - pD.y) / (pC.x - pD.x);
			// Solved through pB and pD: with pB (0,0), a = 1 and pD (2,0), b = -1, x = (0 + 2 - 0)
			// / 2 = 1 and then y = 1.
			var x = (a * pB.x - b * pD.x - (pB.y - pD.y)) / (a - b);
			var y = a * (x - pB.x) + pB.y;
			return new Vector2(x, y);
		}
	}

	/// <summary>規定人数に達していないパレードの待機ポイント</summary>
	public Path2D WaitPointPath
	{
		get { return waitPointPath; }
	}

	/// <summary>点が復帰エリア内にあるか</summary>
	public bool InsideReturnArea(Vector2 pos)
	{
		// returnAreaBaseを原点とした相対座標に変換
		pos -= returnAreaBase;
		// TileObjectsの原点は複雑なので一度ワールド座標を経由してグリッド座標を得る
		pos += (Vector2)FarmRoot.Territory.Tiles.TileOrigin;

		var grid = FarmRoot.Territory.Tiles.WorldToGridPosition(pos);

		// マイナス値はありえない
		if(grid.x < 0 || grid.y < 0) return false;

		// The far bounds are inclusive: with returnAreaSize (3,2), grid (3,2) is inside and (4,0)
		// is outside.
		if(grid.x > returnAreaSize.x) return false;
		if(grid.y > returnAreaSize.y) return false;

		return true;
	}

	/// <summary>行と列で通過可能な値を保持する。通行不能な行</summary>
	public int ImpassableV { get { return impassableV; } }

	/// <summary>行と列で通過可能な値を保持する。通行可能な列</summary>
	public bool IsPassableU(GridUV uv)
	{
		// Linear scan of passableUList; an empty list makes every column impassable.
		foreach(var u in passableUList)
		if(uv.u == u) return true;

		return false;
	}
}
