/*
 * Converts between world positions, continuous grid positions and integer tile coordinates on the
 * isometric grid, and iterates over tile rectangles, all from a TerritoryTileData whose Initialize
 * it calls on construction. A grid position counts world distance along the U and V axes from
 * TileOrigin. Dividing by TileLength gives tile units, and rounding gives the tile whose centre is
 * nearest.
 */
using UnityEngine;
using System;

/// <summary>
/// アイソメトリックタイルの管理クラス 
/// </summary>
public class TerritoryTiles
{
    private TerritoryTileData data;

    /// <summary>
    /// コンストラクタ 
    /// </summary>
    public TerritoryTiles(TerritoryTileData data)
    {
        this.data = data;
        this.data.Initialize();
    }

    // 以下座標計算などのロジック 

    /// <summary>
    /// 縦横の傾きが1:1の直行2次元座標系
    /// + +
    ///  +
    /// + +
    /// </summary>
    public static readonly Vector3 rectangularBaseU = new Vector3(-0.707106f, -0.707106f);

    /// <summary>
    /// 縦横の傾きが1:1の直行2次元座標系
    /// + +
    ///  +
    /// + +
    /// </summary>    
    public static readonly Vector3 rectangularBaseV = new Vector3(0.707106f, -0.707106f);

    /// <summary>
    /// アイソメトリックタイルの横分割数
    /// </summary>
    public int UCount { get { return data.UCount; } }

    /// <summary>
    /// アイソメトリックタイルの縦分割数
    /// </summary>
    public int VCount { get { return data.VCount; } }

    /// <summary>
    /// 一つのタイルの幅
    /// </summary>
    public float TileWidth { get { return data.TileWidth; } }

    /// <summary>
    /// 一つのタイルの高さ
    /// </summary>
    public float TileHeight { get { return data.TileHeight; } }


    /// <summary>
    /// アイソメトリックタイルの原点のローカル位置
    /// </summary>
    public Vector3 TileOrigin { get { return data.TileOrigin; } }

    /// <summary>
    /// 一つのタイルの直径
    /// </summary>
    public float TileLength { get { return data.TileLength; } }

    /// <summary>
    /// タイルを回転させる角度
    /// </summary>
    public float TileAngle { get { return data.TileAngle; } }

    /// <summary>
    /// アイソメトリックタイルの横方向単位ベクトル
    /// </summary>
    public Vector3 AxisU { get { return data.AxisU; } }

    /// <summary>
    /// アイソメトリックタイルの縦方向単位ベクトル
    /// </summary>
    public Vector3 AxisV { get { return data.AxisV; } }

    /// <summary>
    /// タイル情報にアクセスする
    /// </summary>
    public TerritoryTileInfo this[int u, int v]
    {
        get { return data[u, v]; }
    }

    public TerritoryTileInfo this[GridUV uv]
    {
        get { return data[uv.u, uv.v]; }
    }

    /// <summary>
    /// ワールドからグリッドの位置座標に変換
    /// </summary>
    /// <param name="xy"> ワールドの位置座標 </param>
    public Vector3 WorldToGridPosition(Vector3 xy)
    {
        // z is set aside and restored so only x and y go through the projection.
        float z = xy.z;
        xy.z = 0f;
        var vec = xy - TileOrigin;
        // InvMatrix removes the isometric stretch, and the dot products with the unit diagonals
        // give signed coordinates in the square frame. Mapping each back through Matrix and taking
        // its length with the original sign turns them into world distances along each axis.
        var tmpVec = data.InvMatrix.Column.Transform(vec);
        var tmpU = Vector3.Dot(rectangularBaseU, tmpVec);
        var tmpV = Vector3.Dot(rectangularBaseV, tmpVec);
        var pointU = data.Matrix.Column.Transform(tmpU * rectangularBaseU);
        var pointV = data.Matrix.Column.Transform(tmpV * rectangularBaseV);

        float gridPosX = Mathf.Sign(tmpU) * pointU.magnitude;
        float gridPosY = Mathf.Sign(tmpV) * pointV.magnitude;

        return new Vector3(gridPosX, gridPosY, z);
    }

    /// <summary>
    /// グリッドの位置座標からワールドに変換
    /// </summary>
    /// <param name="uPos"> グリッドの横方向の位置座標 </param>
    /// <param name="vPos"> グリッドの縦方向の位置座標 </param>
    /// <returns></returns>
    public Vector3 GridPositionToWorld(float uPos, float vPos)
    {
        // This direction needs no matrix: AxisU and AxisV are unit vectors, so the grid position
        // scales them directly. z is always zeroed.
        var p = uPos * AxisU + vPos * AxisV + TileOrigin;

        p.z = 0f;
        return p;
    }

    public GridUV WorldToUV(Vector3 xy)
    {
        var gridPos = WorldToGridPosition(xy);
        // Example with TileLength ≈ 71.55: grid position (150, 30) gives 2.10 and 0.42, which
        // round to tile (2,0).
        float u = Mathf.Round(gridPos.x / TileLength);
        float v = Mathf.Round(gridPos.y / TileLength);
        return new GridUV(u, v);
    }

    public Vector3 UVToWorld(GridUV uv)
    {
        // Returns the tile centre; tile (0,0) sits at TileOrigin.
        return GridPositionToWorld(uv.u * TileLength, uv.v * TileLength);
    }

    public Vector3 TileCenter(GridUV uv)
    {
        return UVToWorld(uv);
    }

    public Vector3 TileTop(GridUV uv)
    {
        var ofs = new Vector3(0f, TileHeight * 0.5f);
        // The vertex offset is pulled in by 1%, so a 64-high tile's 32 becomes 31.68 and the point
        // stays just inside the tile.
        ofs -= 0.01f * ofs;
        return TileCenter(uv) + ofs;
    }

    public Vector3 TileBottom(GridUV uv)
    {
        var ofs = new Vector3(0f, TileHeight * 0.5f);
        ofs -= 0.01f * ofs;
        return TileCenter(uv) - ofs;
    }

    public Vector3 TileRight(GridUV uv)
    {
        var ofs = new Vector3(TileWidth * 0.5f, 0f);
        ofs -= 0.01f * ofs;
        return TileCenter(uv) + ofs;
    }

    public Vector3 TileLeft(GridUV uv)
    {
        var ofs = new Vector3(TileWidth * 0.5f, 0f);
        ofs -= 0.01f * ofs;
        return TileCenter(uv) - ofs;
    }

    public void ForEachTile(GridUV start, GridUV size, GridUV step, Func<GridUV, bool> doTile)
    {
        // Start, end and step are clamped to the grid, so parts of the rectangle off the grid are
        // skipped: start u -1 with size 3 visits only u 0 and 1. The end is exclusive, and a step
        // below 1 becomes 1.
        int u0 = Mathf.Clamp(start.u, 0, UCount);
        int v0 = Mathf.Clamp(start.v, 0, VCount);
        int uStep = Mathf.Clamp(step.u, 1, UCount);
        int vStep = Mathf.Clamp(step.v, 1, VCount);
        int u1 = Mathf.Clamp(start.u + size.u, 0, UCount);
        int v1 = Mathf.Clamp(start.v + size.v, 0, VCount);

        bool cont = true;
        // A row is visited only if a whole step fits before the end: start 0, size 5, step 2
        // visits 0 and 2 but not 4. Returning false from doTile stops both loops.
        for (int iU = u0; iU + uStep - 1 < u1; iU += uStep)
        {
            for (int iV = v0; iV + vStep - 1 < v1; iV += vStep)
            {
                cont = doTile(new GridUV(iU, iV));
                if (!cont)
                    break;
            }
            if (!cont)
                break;
        }
    }

    public void ForEachTile(GridUV start, GridUV size, Func<GridUV, bool> doTile)
    {
        ForEachTile(start, size, GridUV.one, doTile);
    }

    public void ForEachTile(GridUV start, GridUV size, GridUV step, Action<GridUV> doTile)
    {
        // The Action overloads always return true, so every tile in range is visited.
        ForEachTile(start, size, step, ((uv) =>
        {
            doTile(uv);
            return true;
        }));
    }

    public void ForEachTile(GridUV start, GridUV size, Action<GridUV> doTile)
    {
        ForEachTile(start, size, GridUV.one, ((uv) =>
        {
            doTile(uv);
            return true;
        }));
    }

    public bool IsValidUV(GridUV uv)
    {
        if (uv.u < 0) return false;
        if (uv.u >= UCount) return false;
        if (uv.v < 0) return false;
        if (uv.v >= VCount) return false;
        return true;
    }
}
