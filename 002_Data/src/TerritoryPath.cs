/*
 * Finds tile paths across the territory grid with the PathFinding A* search, using SearchLocation
 * for the graph and SearchNode for step costs. A location is either a whole tile or one of its
 * four corner points. Corners let a route move along the seam where two different blocked objects
 * touch. SearchLocation builds neighbours, the heuristic and location equality from territory
 * attributes and ParadeManager state read through FarmRoot, so the territory tiles and attributes
 * must exist before a search runs. The public SearchPath overloads only build start and target
 * tile locations and pass them to the generic search.
 */
using UnityEngine;
using System.Collections.Generic;
using ZaldeTia;
using Location = ZaldeTia.PathFinding.Location;
using Node = ZaldeTia.PathFinding.Node;

public class TerritoryPath
{
    /// <summary>
    /// A*探索アルゴリズムに使用する座標位置補足データ
    /// </summary>
    private class SearchLocation : Location
    {
        /// <summary>
        /// 位置補足タイプ
        /// </summary>
        public enum Type
        {
            Tile,       // タイル辺の中央
            /// <summary>
            /// A corner point is shared by four tiles: the bottom of (u,v), the right of (u+1,v),
            /// the left of (u,v+1) and the top of (u+1,v+1) are one spot, and Equals treats these
            /// names as the same location.
            /// </summary>
            PointTop,   // タイル頂点の上
            PointBottom,// タイル頂点の下
            PointLeft,  // タイル頂点の左
            PointRight  // タイル頂点の右
        }

        /// <summary>
        /// avatar and tileObj are only read by IsValidTile to admit the object's entrance tile;
        /// every neighbour built from this location receives the same pair, so the exception holds
        /// for the whole search.
        /// </summary>
        private AvatarControl avatar;

        private Type type; // 位置補足タイプ
        private GridUV uv; // タイル位置

        private TileObject tileObj;

        public SearchLocation(Type type, GridUV uv, TileObject tileObj = null, AvatarControl avatar = null)
        {
            this.avatar = avatar;
            this.type = type;
            this.uv = uv;
            this.tileObj = tileObj;
        }

        /// <summary>
        /// 位置補足タイプ
        /// </summary>
        public Type LocType { get { return type; } }

        /// <summary>
        /// タイル位置
        /// </summary>
        public GridUV UV { get { return uv; } }

        /// <summary>
        /// 座標位置
        /// </summary>
        public Vector2 Position
        {
            get
            {
                // Converts the tile or corner to world space through the territory tiles; the
                // Vector3 results are narrowed to Vector2, and corner points come out slightly
                // inside the tile's vertex.
                switch (type)
                {
                    case Type.PointTop:
                        return FarmRoot.Territory.Tiles.TileTop(uv);
                    case Type.PointBottom:
                        return FarmRoot.Territory.Tiles.TileBottom(uv);
                    case Type.PointLeft:
                        return FarmRoot.Territory.Tiles.TileLeft(uv);
                    case Type.PointRight:
                        return FarmRoot.Territory.Tiles.TileRight(uv);
                    default:
                        return FarmRoot.Territory.Tiles.TileCenter(uv);
                }
            }
        }

        /// <summary>
        /// 移動先の座標
        /// </summary>
        public List<Location> GetJoinLocation(Location targetLoc)
        {
            // Tiles and corners have different neighbour sets, built by the two helpers below.
            if (type == Type.Tile)
            {
                return GetJoinTileLocation(targetLoc);
            }
            else
            {
                return GetJoinPointLocation(targetLoc);
            }
        }

        /// <summary>
        /// 目的地までのマンハッタン距離を求める
        /// </summary>
        public float CulculateHeuristic(Location targetLoc)
        {
            // A target that is not a SearchLocation gets float.MaxValue, so it is never preferred.
            bool cond = targetLoc is SearchLocation;
            if (!cond) return float.MaxValue;
            var loc = targetLoc as SearchLocation;

            float heuristic = ManhattanDistance(loc.uv, uv);

            // 斜め上下左右の場合 
            // 上下左右に繋がるように調整 
            if (type != Type.Tile)
            {
                // For a corner, a reference grid corner chosen by its type gives a tie-breaker: if
                // this tile is farther from that reference than the target is, the estimate drops
                // by 0.5, otherwise it rises by 0.5. Example: PointTop at (4,4) with target (1,2)
                // measures from (0,0), giving distances 8 and 3, so the estimate 5 becomes 4.5.
                int maxU = FarmRoot.Territory.Tiles.UCount - 1;
                int maxV = FarmRoot.Territory.Tiles.VCount - 1;
                GridUV pos;
                switch (type)
                {
                    case Type.PointBottom:
                        pos = new GridUV(maxU, maxV);
                        break;
                    case Type.PointLeft:
                        pos = new GridUV(maxU, 0);
                        break;
                    case Type.PointRight:
                        pos = new GridUV(0, maxV);
                        break;
                    default: // Type.PointTop
                        pos = GridUV.zero;
                        break;
                }

                float dist0 = ManhattanDistance(pos, uv);
                float dist1 = ManhattanDistance(pos, loc.uv);
                if (dist0 > dist1)
                {
                    heuristic -= 0.5f;
                }
                else
                {
                    heuristic += 0.5f;
                }
            }

            return heuristic;
        }

        public bool Equals(Location loc)
        {
            bool cond = loc is SearchLocation;
            if (!cond) return false;
            var sLoc = loc as SearchLocation;

            // A tile only equals a tile with the same uv, and a corner never equals a tile.
            if (type == Type.Tile)
            {
                if (sLoc.type != Type.Tile) return false;
                return sLoc.uv == uv;
            }

            if (sLoc.type == Type.Tile) return false;

            if (sLoc.uv == uv && sLoc.type == this.type) return true;

            // Different names can still mark the same corner. Two steps apart, only a Bottom/Top
            // or Left/Right pair across the diagonal matches, and one step apart only the pairs
            // below match. Example: PointBottom at (2,3) and PointTop at (3,4) differ by (1,1) and
            // are equal.
            int dist = ManhattanDistance(uv, sLoc.uv);
            if (dist == 2)
            {
                GridUV diff = sLoc.uv - uv;

                if (diff == new GridUV(1, 1)
                    && type == Type.PointBottom && sLoc.type == Type.PointTop)
                {
                    return true;
                }
                if (diff == new GridUV(-1, -1)
                   && type == Type.PointTop && sLoc.type == Type.PointBottom)
                {
                    return true;
                }
                if (diff == new GridUV(1, -1)
                   && type == Type.PointLeft && sLoc.type == Type.PointRight)
                {
                    return true;
                }
                if (diff == new GridUV(-1, 1)
                   && type == Type.PointRight && sLoc.type == Type.PointLeft)
                {
                    return true;
                }
            }
            else if (dist == 1)
            {
                GridUV diff = sLoc.uv - uv;

                if (diff == new GridUV(1, 0))
                {
                    if (type == Type.PointBottom && sLoc.type == Type.PointRight)
                    {
                        return true;
                    }
                    else if (type == Type.PointLeft && sLoc.type == Type.PointTop)
                    {
                        return true;
                    }
                }
                if (diff == new GridUV(-1, 0))
                {
                    if (type == Type.PointRight && sLoc.type == Type.PointBottom)
                    {
                        return true;
                    }
                    else if (type == Type.PointTop && sLoc.type == Type.PointLeft)
                    {
                        return true;
                    }
                }
                if (diff == new GridUV(0, 1))
                {
                    if (type == Type.PointBottom && sLoc.type == Type.PointLeft)
                    {
                        return true;
                    }
                    else if (type == Type.PointRight && sLoc.type == Type.PointTop)
                    {
                        return true;
                    }
                }
                if (diff == new GridUV(0, -1))
                {
                    if (type == Type.PointLeft && sLoc.type == Type.PointBottom)
                    {
                        return true;
                    }
                    else if (type == Type.PointTop && sLoc.type == Type.PointRight)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Counts grid steps without diagonals, e.g. (1,5) and (4,3) give 3 + 2 = 5.
        /// </summary>
        public static int ManhattanDistance(GridUV p0, GridUV p1)
        {
            var diff = p0 - p1;
            return Mathf.Abs(diff.u) + Mathf.Abs(diff.v);
        }

        /// <summary>
        /// 移動先の座標(このインスタンスがタイルの場合)
        /// </summary>
        private List<Location> GetJoinTileLocation(Location targetLoc)
        {
            var locs = new List<Location>();

            // 周囲8マスの取得
            var searchLocs = new List<SearchLocation>();
            GridUV top = uv - new GridUV(1, 1);
            GridUV size = new GridUV(3, 3);
            // ForEachTile clips the 3x3 block to the grid, so border tiles get fewer candidates.
            // The tile itself and tiles failing IsValidTile are left out, and diagonal tiles are
            // kept as direct neighbours.
            FarmRoot.Territory.Tiles.ForEachTile(top, size, (tileUV) =>
            {
                if (tileUV != this.uv && IsValidTile(tileUV))
                {
                    searchLocs.Add(new SearchLocation(Type.Tile, tileUV, tileObj, avatar));
                }
            });

            // 目的地から距離の近い側の壁に隣接したマスの場合、
            // 曲がり角が遠回りにならないように移動ルートを制限する
            var sLoc = targetLoc as SearchLocation;
            if (sLoc != null)
            {
                GridUV sUV = sLoc.UV;
                int current = ManhattanDistance(uv, sUV);
                var toBeCleaned = new List<SearchLocation>();

                foreach (var tmp in searchLocs)
                {
                    // 周囲4方向なら処理しない
                    if (ManhattanDistance(tmp.UV, uv) <= 1) continue;

                    // 道のタイル以外なら処理しない
                    if (!IsRoadTile(tmp)) continue;

                    // Inside the 3x3 block, a diagonal neighbour touches only the two orthogonal
                    // neighbours it shares with this tile. cnt counts how many of those are road
                    // tiles nearer the target than this tile. With exactly one, the diagonal is
                    // dropped so the route turns through that road tile; with none or both, it
                    // stays.
                    int cnt = 0;
                    foreach (var tmp2 in searchLocs)
                    {
                        // 自分なら処理しない
                        if (tmp2 == tmp) continue;

                        // tmpに隣接するタイル以外は処理しない
                        if (ManhattanDistance(tmp2.UV, tmp.UV) > 1) continue;

                        // 目的地から近い道のタイルは加算
                        if (current > ManhattanDistance(tmp2.UV, sUV)
                            && IsRoadTile(tmp2))
                        {
                            ++cnt;
                        }
                    }

                    if (cnt == 1) toBeCleaned.Add(tmp);
                }

                // Removal waits for a second pass because removing from searchLocs while it is
                // being enumerated would throw.
                foreach (var tmp in toBeCleaned)
                {
                    searchLocs.Remove(tmp);
                }
            }

            foreach (var tmp in searchLocs)
            {
                locs.Add(tmp);
            }

            // 隣接したタイルが検索範囲内のタイルからオブジェクトを挟んでいる場合は
            // 曲がり角を作る位置を逆にする
            GridUV top_left = uv + new GridUV(-1, -1);
            GridUV top_right = uv + new GridUV(0, -1);
            GridUV bottom_left = uv + new GridUV(-1, 0);
            GridUV top_center = uv + new GridUV(1, -1);
            GridUV left_center = uv + new GridUV(-1, 1);
            GridUV right_center = uv + new GridUV(1, 0);
            GridUV bottom_right = uv + new GridUV(0, 1);
            GridUV bottom_center = uv + new GridUV(1, 1);
            // A corner is offered when, among the three other tiles sharing it, the tile
            // diagonally across and one of the two beside it are blocked tiles of two different
            // objects. For PointTop those are top_left with top_right or bottom_left.
            if (IsBetweenTileObjects(top_left, top_right)
                || IsBetweenTileObjects(top_left, bottom_left))
            {
                locs.Add(new SearchLocation(Type.PointTop, uv, tileObj, avatar));
            }
            if (IsBetweenTileObjects(right_center, bottom_center)
                || IsBetweenTileObjects(bottom_right, bottom_center))
            {
                locs.Add(new SearchLocation(Type.PointBottom, uv, tileObj, avatar));
            }
            if (IsBetweenTileObjects(top_right, top_center)
                || IsBetweenTileObjects(top_center, right_center))
            {
                locs.Add(new SearchLocation(Type.PointLeft, uv, tileObj, avatar));
            }
            if (IsBetweenTileObjects(bottom_left, left_center)
                || IsBetweenTileObjects(left_center, bottom_right))
            {
                locs.Add(new SearchLocation(Type.PointRight, uv, tileObj, avatar));
            }

            return locs;
        }

        /// <summary>
        /// 移動先の座標(このインスタンスがポイントの場合)
        /// </summary>
        private List<Location> GetJoinPointLocation(Location targetLoc)
        {
            var locs = new List<Location>();

            // searchTop becomes the upper-left tile of the 2x2 block sharing this corner; for
            // PointBottom that is uv itself, so the switch leaves it unchanged.
            var searchTop = uv;
            switch (type)
            {
                case Type.PointTop:
                    searchTop = uv - new GridUV(1, 1);
                    break;
                case Type.PointLeft:
                    searchTop = uv - new GridUV(0, 1);
                    break;
                case Type.PointRight:
                    searchTop = uv - new GridUV(1, 0);
                    break;
            }

            // 交点を含んだ2x2タイルの移動先を取得
            var searchEnd = new GridUV(2, 2);
            // Every valid tile of that block except the tile this corner was named from becomes a
            // neighbour.
            FarmRoot.Territory.Tiles.ForEachTile(searchTop, searchEnd, (tileUV) =>
            {
                if (tileUV != this.uv && IsValidTile(tileUV))
                {
                    locs.Add(new SearchLocation(Type.Tile, tileUV, tileObj, avatar));
                }
            });

            GridUV between_0;
            GridUV between_1;
            GridUV between_2;
            GridUV between_3;
            // For every corner type, between_0 to between_3 are the block's tiles at offsets
            // (0,0), (1,0), (0,1) and (1,1) from searchTop.
            switch (type)
            {
                case Type.PointTop:
                    between_0 = uv + new GridUV(-1, -1);
                    between_1 = uv + new GridUV(0, -1);
                    between_2 = uv + new GridUV(-1, 0);
                    between_3 = uv + new GridUV(0, 0);
                    break;
                case Type.PointLeft:
                    between_0 = uv + new GridUV(0, -1);
                    between_1 = uv + new GridUV(1, -1);
                    between_2 = uv + new GridUV(0, 0);
                    between_3 = uv + new GridUV(1, 0);
                    break;
                case Type.PointRight:
                    between_0 = uv + new GridUV(-1, 0);
                    between_1 = uv + new GridUV(0, 0);
                    between_2 = uv + new GridUV(-1, 1);
                    between_3 = uv + new GridUV(0, 1);
                    break;
                default: // Type.PointBottom
                    between_0 = uv + new GridUV(0, 0);
                    between_1 = uv + new GridUV(1, 0);
                    between_2 = uv + new GridUV(0, 1);
                    between_3 = uv + new GridUV(1, 1);
                    break;
            }

            // Where two edge-sharing tiles of the block belong to different blocked objects, the
            // corner at the far end of their shared edge is added. PointLeft or PointRight of
            // between_0 or between_3 names that corner, so a route can follow the seam corner by
            // corner.
            if (IsBetweenTileObjects(between_0, between_1))
            {
                locs.Add(new SearchLocation(Type.PointLeft, between_0, tileObj, avatar));
            }
            if (IsBetweenTileObjects(between_0, between_2))
            {
                locs.Add(new SearchLocation(Type.PointRight, between_0, tileObj, avatar));
            }
            if (IsBetweenTileObjects(between_3, between_1))
            {
                locs.Add(new SearchLocation(Type.PointLeft, between_3, tileObj, avatar));
            }
            if (IsBetweenTileObjects(between_3, between_2))
            {
                locs.Add(new SearchLocation(Type.PointRight, between_3, tileObj, avatar));
            }

            return locs;
        }

        private bool IsValidTile(GridUV tileUV)
        {
            var attribute = FarmRoot.Territory.GetAttribute(tileUV);
            if (attribute == null) return false;
            if (attribute.IsMovable)
            {
                if (ParadeManager.Instance != null)
                {
                    if (!ParadeManager.Instance.IsWalkableTile(tileUV)) return false;

                    // With parade data present, a move between tiles where either end cannot be
                    // stood on is allowed only when u stays the same; corner locations skip this
                    // rule.
                    if (type == Type.Tile)
                    {
                        if (!ParadeManager.Instance.CanStandTile(uv) || !ParadeManager.Instance.CanStandTile(tileUV))
                        {
                            if (uv.u != tileUV.u) return false;
                        }
                    }
                }
                return true;
            }

            // 与えられたアバターのエントランスマスの場合
            if (avatar != null && tileObj != null && tileUV == tileObj.GetEntranceTile(avatar))
            {
                return true;
            }

            // オブジェクトに隣接するマスは抜ける
            // （オブジェクトが設置されるマスはattr.IsMovable = falseとなっている）
            if (attribute.TileObj != null && attribute.TileObj.IsWalkable(tileUV))
            {
                return true;
            }

            return false;
        }

        public static bool IsRoadTile(Location loc)
        {
            // Only tile locations count. A tile with no object is a road when its tile type is
            // ROAD, and a tile holding an object counts when that object reports the tile
            // walkable.
            var sLoc = loc as SearchLocation;
            if (sLoc == null) return false;
            if (sLoc.LocType != Type.Tile) return false;

            var tmpAttr = FarmRoot.Territory.GetAttribute(sLoc.UV);
            if (tmpAttr == null) return false;

            if (tmpAttr.TileObj == null)
            {
                if (tmpAttr.GetTileType() == TerritoryTileType.ROAD)
                {
                    return true;
                }
            }
            else
            {
                var tmpObj = tmpAttr.TileObj;
                if (tmpObj.IsWalkable(sLoc.UV))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsParadeTroopsTile(Location loc)
        {
            var sLoc = loc as SearchLocation;
            if (sLoc == null) return false;
            if (sLoc.LocType != Type.Tile) return false;

            if (ParadeManager.Instance == null) return false;
            // True only when a ParadeManager exists and reports the tile not passable; corners
            // never qualify.
            return !ParadeManager.Instance.IsPassableTile(sLoc.UV);
        }

        /// <summary>
        /// 間にタイルオブジェクトを挟んでいるか
        /// </summary>
        private bool IsBetweenTileObjects(GridUV uv0, GridUV uv1)
        {
            // A seam needs both tiles on the grid and sharing an edge, neither movable, not both
            // in untapped blocks, agreement on whether a parade can stand there, and two different
            // tile objects.
            if (!FarmRoot.Territory.Tiles.IsValidUV(uv0)) return false;
            if (!FarmRoot.Territory.Tiles.IsValidUV(uv1)) return false;
            if (ManhattanDistance(uv0, uv1) != 1) return false;

            var attribute0 = FarmRoot.Territory.GetAttribute(uv0);
            var attribute1 = FarmRoot.Territory.GetAttribute(uv1);
            if (attribute0 == null || attribute1 == null) return false;

            if (attribute0.IsMovable || attribute1.IsMovable) return false;

            // どちらも未開拓領域だった場合はfalse
            if (attribute0.UntappedBlock != null
                && attribute1.UntappedBlock != null) return false;

            // パレード対象のタイルかどうかの判定
            if (ParadeManager.Instance != null)
            {
                if (ParadeManager.Instance.CanStandTile(uv0)
                    && !ParadeManager.Instance.CanStandTile(uv1))
                {
                    return false;
                }
                else if (!ParadeManager.Instance.CanStandTile(uv0)
                    && ParadeManager.Instance.CanStandTile(uv1))
                {
                    return false;
                }
            }

            TileObject tileObj = attribute0.TileObj;
            TileObject otherObj = attribute1.TileObj;
            if (tileObj == null || otherObj == null) return false;

            return tileObj != otherObj;
        }
    }
    /// <summary>
    /// A*探索アルゴリズムに使用するノードデータ
    /// </summary>
    private class SearchNode : Node
    {
        /// <summary>
        /// Step costs added to the node's accumulated cost: road steps are cheapest and
        /// parade-blocked tiles the most expensive.
        /// </summary>
        private const float defaultJoinCost = 2.1f;
        private const float roadJoinCost = 1.0f;

        private const float paradeJoinCost = 3.1f;

        public override float CalculateJoinCost(Location joinLoc)
        {
            // Parade is checked first, so a road tile blocked by a parade costs 3.1. Corner points
            // match neither check and cost 2.1.
            if (SearchLocation.IsParadeTroopsTile(joinLoc))
            {
                return cost + paradeJoinCost;
            }
            if (SearchLocation.IsRoadTile(joinLoc))
            {
                return cost + roadJoinCost;
            }
            return cost + defaultJoinCost;
        }
    }

    public static Path2D SearchPath(TileObject tileObj, AvatarControl avatar)
    {
        // Start and target carry the object and avatar so IsValidTile can admit the object's
        // entrance tile, which is otherwise blocked.
        var targetUV = tileObj.GetEntranceTile(avatar);
        var start = new SearchLocation(SearchLocation.Type.Tile, avatar.GetGridPoint(), tileObj, avatar);
        var target = new SearchLocation(SearchLocation.Type.Tile, targetUV, tileObj, avatar);
        return SearchPath(start, target);
    }

    /// Path2Dの検索
    public static Path2D SearchPath(GridUV startUV, GridUV targetUV)
    {
        // Without an object or avatar, only movable tiles and tiles that an object reports
        // walkable can be entered.
        var start = new SearchLocation(SearchLocation.Type.Tile, startUV);
        var target = new SearchLocation(SearchLocation.Type.Tile, targetUV);
        return SearchPath(start, target);
    }

    /// Path2Dの検索
    private static Path2D SearchPath(SearchLocation start, SearchLocation target)
    {
        return PathFinding.SearchPath<SearchLocation, SearchNode>(start, target);
    }
}
