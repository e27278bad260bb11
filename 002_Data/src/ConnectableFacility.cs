/*
 * Draws the cross pieces that link neighbouring fences of the same kind. Each fence shows its
 * bottom-edge pieces when a matching fence stands on the matching bottom-edge tile, and it tracks
 * the matching fences on its two top-edge tiles so it can switch on or off their bottom pieces
 * that point at it. The lifecycle overrides and the Position setter all go through
 * RefreshCrossPiece, RefreshOther and OtherCrossPieceSetActive, which read tile contents from
 * FarmRoot.Territory.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using UniLinq;

public class ConnectableFacility : DecorationFacility
{
	/// <summary>
	/// LTopと接続している他オブジェクト
	/// </summary>
	private ConnectableFacility lTopOther;

	/// <summary>
	/// RTopと接続している他オブジェクト
	/// </summary>
	private ConnectableFacility rTopOther;

	/// <summary>
	/// Taken from DecoFacilityProperty in Awake; its two piece arrays back the bottom-edge
	/// properties.
	/// </summary>
	private DecoFacilityProperty.Connection connection;

	/// <summary>
	/// Grid point at the last refresh during a move, so dragging within one tile does not refresh
	/// again.
	/// </summary>
	private GridUV beforeGrid;

	public override Vector3 Position {
		set {
			base.Position = value;
			if (IsMoving()) {
				if (!GetGridPoint().Equals(beforeGrid)) {
					RefreshCrossPiece();
					beforeGrid = GetGridPoint();
				}
			}
		}
	}

	/// <summary>
	/// 左底辺の横線オブジェクト
	/// </summary>
	private GameObject[] LBottomCrossPieces {
		get { return connection.leftCrossPieces; }
	}

	/// <summary>
	/// 右底辺の横線オブジェクト
	/// </summary>
	private GameObject[] RBottomCrossPieces {
		get { return connection.rightCrossPieces; }
	}

	/// <summary>
	/// 左底辺のグリッド座標
	/// </summary>
	private GridUV LBottomUV {
		get { return GetGridPoint() + new GridUV(1, 0); }
	}

	/// <summary>
	/// 右底辺のグリッド座標
	/// </summary>
	private GridUV RBottomUV {
		get { return GetGridPoint() + new GridUV(0, 1); }
	}

	/// <summary>
	/// 左上辺のグリッド座標
	/// </summary>
	private GridUV LTopUV {
		// The offsets pair up: a fence at (5,5) has its left-top tile at (5,4), and a fence there
		// has its right-bottom tile at (5,4)+(0,1) = (5,5); likewise right-top (4,5) plus (1,0) is
		// (5,5). OtherCrossPieceSetActive relies on this.
		get { return GetGridPoint() - new GridUV(0, 1); }
	}

	/// <summary>
	/// 右上辺のグリッド座標
	/// </summary>
	private GridUV RTopUV {
		get { return GetGridPoint() - new GridUV(1, 0); }
	}

	public override void Awake()
	{
		DecoFacilityProperty property = GetComponent<DecoFacilityProperty>();

		connection = property.connection;

		// Without connection data the component destroys itself and returns before base.Awake, so
		// no further setup runs for it.
		if (connection == null) {
			Debug.LogError("not connectable! : " + gameObject.name);
			GameObject.Destroy(this);
			return;
		}

		// Both sets start hidden; Start decides which to show.
		LBottomCrossPieceSetActive(false);
		RBottomCrossPieceSetActive(false);

		base.Awake();
	}
	public override void Start()
	{
		RefreshCrossPiece();

		base.Start();
	}

	protected override void RestoreSlots()
	{
		base.RestoreSlots();

		// Neighbours are re-found only on a putable spot, but whichever neighbours are recorded
		// get their pieces re-shown either way.
		if (IsPutable()) {
			RefreshCrossPiece();
		}
		OtherCrossPieceSetActive(true);
	}

	public override void SetFront()
	{
		base.SetFront();
		RefreshCrossPiece();
	}

	public override void SetBack()
	{
		base.SetBack();
		RefreshCrossPiece();
	}

	public override void MoveStart()
	{
		// Records the neighbours at the starting tile so the first refresh during the move can
		// hide their pieces pointing at the tile being left.
		if (IsPutable()) {
			RefreshOther();
		}

		base.MoveStart();
	}

	public override void MoveEnd()
	{
		if (IsPutable()) {
			RefreshCrossPiece();
		}

		OtherCrossPieceSetActive(true);
		base.MoveEnd();
	}

	public override void Remove()
	{
		// Neighbours are found fresh and their pieces pointing here hidden before removal, so no
		// link stays drawn to the empty tile.
		RefreshOther();
		OtherCrossPieceSetActive(false);

		base.Remove();
	}

	/// <summary>
	/// Order matters: old neighbours are hidden through the previous references before RefreshOther
	/// replaces them; on an unputable spot the old references remain but their pieces stay hidden.
	/// </summary>
	private void RefreshCrossPiece()
	{
		// RefreshOther内の SetActive(false) によりフリーズするの回避
		OtherCrossPieceSetActive(false);

		LBottomCrossPieceSetActive(ContainsSameFence(LBottomUV));
		RBottomCrossPieceSetActive(ContainsSameFence(RBottomUV));

		if (IsPutable()) {
			RefreshOther();
			OtherCrossPieceSetActive(true);
		}
	}

	/// <summary>
	/// 左底辺の横線オブジェクトのアクティブ状態を設定する
	/// </summary>
	private void LBottomCrossPieceSetActive(bool active)
	{
		// A fence not facing Front is mirrored, so the left-bottom role uses the right piece
		// array; RBottomCrossPieceSetActive makes the opposite choice.
		var isLBottom = (Direction == FacilityModel.Direction.Front);
		var crosses = isLBottom ? LBottomCrossPieces : RBottomCrossPieces;

		foreach (var g in crosses) {
			g.SetActive(active);
		}
	}

	/// <summary>
	/// 右底辺の横線オブジェクトのアクティブ状態を設定する
	/// </summary>
	private void RBottomCrossPieceSetActive(bool active)
	{
		var isLBottom = (Direction == FacilityModel.Direction.Front);
		var crosses = isLBottom ? RBottomCrossPieces : LBottomCrossPieces;

		foreach (var g in crosses) {
			g.SetActive(active);
		}
	}

	/// <summary>
	/// 左上右辺に接続しているオブジェクト検索
	/// </summary>
	private void RefreshOther()
	{
		// 左上にある同じ柵
		lTopOther = null;
		// lTopOther was cleared first, so it stays null when the tile has no attribute or no
		// matching fence.
		var lTopTerritory = FarmRoot.Territory.GetAttribute(LTopUV);
		if (lTopTerritory != null) {
			if (ContainsSameFence(LTopUV)) {
				var other = lTopTerritory.CollectObject<ConnectableFacility>();
				lTopOther = other.Find(c => IsSameFence(c));
			}
		}

		// 右上にある同じ柵
		rTopOther = null;
		var rTopTerritory = FarmRoot.Territory.GetAttribute(RTopUV);
		if (rTopTerritory != null) {
			if (ContainsSameFence(RTopUV)) {
				var other = rTopTerritory.CollectObject<ConnectableFacility>();
				rTopOther = other.Find(c => IsSameFence(c));
			}
		}
	}

	/// <summary>
	/// ひとつ上の柵の連結状態を更新する
	/// </summary>
	private void OtherCrossPieceSetActive(bool active)
	{
		if (lTopOther != null) {
			lTopOther.RBottomCrossPieceSetActive(active);
		}
		if (rTopOther != null) {
			rTopOther.LBottomCrossPieceSetActive(active);
		}
	}

	/// <summary>
	/// 同じ柵が乗っている領域なら真
	/// </summary>
	private bool ContainsSameFence(GridUV grid)
	{
		var attr = FarmRoot.Territory.GetAttribute(grid);
		if (attr != null) {

			// Returns on the first match; a tile with no attribute counts as holding no match.
			var facility = attr.CollectObject<FacilityBase>();
			foreach (var f in facility) {
				if (IsSameFence(f)) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// 他のオブジェクトを引数に受け取りSame柵かどうか判定
	/// </summary>
	private bool IsSameFence(FacilityBase facility)
	{
		// 異なるものが来たら除外
		if (facility.Model.MstFacility.Id != Model.MstFacility.Id)
			return false;

		// 同一オブジェであればModel.id含めて同一
		if (facility.Model.id == Model.id)
			return false;

		// A match needs the same master facility id but a different model id, so a fence never
		// counts itself.
		return true;
	}
}
