/*
 * Pins down the geometry that taps and walks use by calling each primitive on small shapes whose
 * answers can be worked out by hand. The shapes are nearest points on a line, a ray and a segment,
 * round trips between tiles and the world, the nearest index and sub-paths of a closed square
 * path, and a route search. The search runs over the nested Grid. Its Cell values are built fresh
 * on every call and are matched by position, and MudNode prices each step. On the 3×3 grid the one
 * mud cell makes the straight route dearer than a detour.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using ZaldeTia;

/// <summary>
/// Rules of the town's geometry (ZaldeTia Line2D/Ray2D/Segment2D, Matrix2x2, Path2D, PathFinding) that tapping
/// tiles and walking avatars rest on.
/// </summary>
public class InfrastructureGeometryTests
{
	[Fact]
	public void ANearestPointLiesOnTheLine_ARayStopsAtItsOrigin_ASegmentAtItsEnds()
	{
		// The point behind lies before every shape's origin, and the point beyond lies past the
		// segment's end at (4,0), so each shape's clamping shows.
		var behind = new Vector2(-3, 2);
		var beyond = new Vector2(6, 2);

		Assert.Equal(new Vector2(-3, 0), new Line2D(Vector2.zero, Vector2.right).GetNearestPoint(behind));
		Assert.Equal(Vector2.zero, new ZaldeTia.Ray2D(Vector2.zero, Vector2.right).GetNearestPoint(behind));
		Assert.Equal(new Vector2(6, 0), new ZaldeTia.Ray2D(Vector2.zero, Vector2.right).GetNearestPoint(beyond));
		var segment = new Segment2D(Vector2.zero, new Vector2(4, 0));
		Assert.Equal(Vector2.zero, segment.GetNearestPoint(behind));
		Assert.Equal(new Vector2(4, 0), segment.GetNearestPoint(beyond));
		Assert.Equal(new Vector2(2, 0), segment.GetNearestPoint(new Vector2(2, 2)));
		// A segment whose two ends coincide gives back that single point, whatever point is asked
		// about.
		Assert.Equal(Vector2.one, new Segment2D(Vector2.one, Vector2.one).GetNearestPoint(beyond));
	}

	[Fact]
	public void APointInATileMapsBackToThatTile_AndOneTileOnToItsNeighbour()
	{
		// Built from a blank TerritoryTileData instance, so the tile sizes are that asset's field
		// defaults.
		var tiles = new TerritoryTiles(ScriptableObject.CreateInstance<TerritoryTileData>());
		var tile = new GridUV(10, 20);
		var centre = tiles.UVToWorld(tile);

		Assert.Equal(tile, tiles.WorldToUV(centre));
		// Moving 0.3 of a tile's width or height away from the centre still stays inside the same
		// tile.
		Assert.Equal(tile, tiles.WorldToUV(centre + new Vector3(tiles.TileWidth * 0.3f, 0)));
		Assert.Equal(tile, tiles.WorldToUV(centre + new Vector3(0, tiles.TileHeight * -0.3f)));
		Assert.Equal(new GridUV(11, 20), tiles.WorldToUV(centre + tiles.AxisU * tiles.TileLength));
		Assert.Equal(new GridUV(10, 19), tiles.WorldToUV(centre - tiles.AxisV * tiles.TileLength));
	}

	[Fact]
	public void AnAvatarRejoinsItsPathAtTheFirstNearestPoint_AndASubPathKeepsBothEnds()
	{
		var path = new Path2D(new[] { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 2), new Vector2(0, 2) }, true);

		// The point (3,1) is √2 from both (2,0) and (2,2); the expected index 1 is the earlier of
		// the two.
		Assert.Equal(1, path.FindNearestIndex(new Vector2(3, 1)));
		// The end index is inclusive, so SubPath(0, 1) keeps both point 0 and point 1.
		Assert.Equal(new[] { new Vector2(0, 0), new Vector2(2, 0) }, path.SubPath(0, 1).ToArray());
		Assert.Equal(new[] { new Vector2(2, 2), new Vector2(0, 2) }, path.SubPath(2).ToArray());
		// An end of -1 runs through the last point, giving the whole path back.
		Assert.Equal(path.ToArray(), path.SubPath(0, -1).ToArray());
		// A sub-path is open even when it is cut from a looped path.
		Assert.False(path.SubPath(0).Loop);
	}

	[Fact]
	public void ASearchedRouteRunsFromStartToTargetTheCheapestWay_OrIsEmptyWhenThereIsNone()
	{
		var grid = new Grid(3, new Vector2(1, 0));

		// Going straight through the mud at (1,0) costs 5 + 1 = 6, while the detour through row 1
		// takes four steps of 1 for a cost of 4, so the detour is expected. The route also lists
		// the start cell.
		var route = PathFinding.SearchPath<Grid.Cell, MudNode>(grid.At(0, 0), grid.At(2, 0));
		// (9,9) lies outside the 3×3 grid, no cell ever joins it, and the search gives an empty
		// route.
		var none = PathFinding.SearchPath<Grid.Cell, MudNode>(grid.At(0, 0), grid.At(9, 9));

		Assert.Equal(new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(2, 1), new Vector2(2, 0) }, route.ToArray());
		Assert.Equal(0, none.Count);
	}

	/// <summary>A step onto mud costs 5, any other step 1, as the town's roads and fields cost differently.</summary>
	public class MudNode : PathFinding.Node
	{
		public override float CalculateJoinCost(PathFinding.Location joinLoc)
		{
			// The price depends on the cell being entered, so stepping off the mud costs 1. The
			// cast assumes every location is a Grid.Cell.
			return cost + (((Grid.Cell)joinLoc).Mud ? 5 : 1);
		}
	}

	/// <summary>A square grid of cells joined to their four neighbours, one of them mud; the heuristic is the Manhattan distance.</summary>
	public class Grid
	{
		readonly int size;
		readonly Vector2 mud;

		public Grid(int size, Vector2 mud)
		{
			this.size = size;
			this.mud = mud;
		}

		public Cell At(int x, int y)
		{
			return new Cell(this, new Vector2(x, y));
		}

		public class Cell : PathFinding.Location
		{
			readonly Grid grid;

			public Cell(Grid grid, Vector2 position)
			{
				this.grid = grid;
				Position = position;
			}

			public Vector2 Position { get; private set; }

			public bool Mud { get { return Position == grid.mud; } }

			public List<PathFinding.Location> GetJoinLocation(PathFinding.Location targetLoc)
			{
				var joined = new List<PathFinding.Location>();
				foreach (var step in new[] { Vector2.right, -Vector2.right, Vector2.up, -Vector2.up }) {
					var next = Position + step;
					if (next.x >= 0 && next.y >= 0 && next.x < grid.size && next.y < grid.size) {
						joined.Add(new Cell(grid, next));
					}
				}
				return joined;
			}

			public float CulculateHeuristic(PathFinding.Location targetLoc)
			{
				return Mathf.Abs(targetLoc.Position.x - Position.x) + Mathf.Abs(targetLoc.Position.y - Position.y);
			}

			public bool Equals(PathFinding.Location loc)
			{
				// Matching by position alone lets the search treat a freshly built Cell as a place
				// it has already seen.
				return loc.Position == Position;
			}
		}
	}
}
