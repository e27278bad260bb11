/*
 * Stores the territory's tile grid settings and per-tile info as a ScriptableObject asset, and
 * derives the isometric projection from the tile width and height. Initialize must run before
 * TileLength, TileAngle, the axes or the matrices are read; until then they keep their default
 * values.
 */
using UnityEngine;

/// <summary>
/// Territoryのタイル情報 
/// </summary>
[System.Serializable]
public class TerritoryTileInfo
{
    public TerritoryTileType tileType; // グラフィックの表示をどうするか判断するのに使用する

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public TerritoryTileInfo()
    {
        // New tiles start as INVALID until a type is assigned.
        tileType = TerritoryTileType.INVALID;
    }

    /// <summary>
    /// コピーコンストラクタ 
    /// </summary>
    public TerritoryTileInfo(TerritoryTileInfo other)
    {
        this.tileType = other.tileType;
    }
}

[ExecuteInEditMode]
public class TerritoryTileData : ScriptableObject
{
    [SerializeField]
    private TerritoryTileInfo[] tileInfoArray;

    [SerializeField]
    private float tileWidth = 128f; // タイル一つ分の幅

    [SerializeField]
    private float tileHeight = 64f; // タイル一つ分の高さ

    [SerializeField]
    private Vector3 tileOrigin = new Vector3(29f, 2761f); // タイル生成の基準となるワールド座標 

    [SerializeField]
    private int tileUCount = 104; // タイル横分割数

    [SerializeField]
    private int tileVCount = 87; // タイル縦分割数

    public int UCount { get { return tileUCount; } }

    public int VCount { get { return tileVCount; } }

    /// <summary>
    /// 一つのタイルの幅
    /// </summary>
    public float TileWidth { get { return tileWidth; } }

    /// <summary>
    /// 一つのタイルの高さ
    /// </summary>
    public float TileHeight { get { return tileHeight; } }

    /// <summary>
    /// アイソメトリックタイルの原点のローカル位置
    /// </summary>
    public Vector3 TileOrigin { get { return tileOrigin; } }

    /// <summary>
    /// 一つのタイルの直径
    /// </summary>
    public float TileLength { get; private set; }

    /// <summary>
    /// タイルを回転させる角度
    /// </summary>
    public float TileAngle { get; private set; }

    /// <summary>
    /// アイソメトリックタイルの横方向単位ベクトル
    /// </summary>
    public Vector3 AxisU { get; private set; }

    /// <summary>
    /// アイソメトリックタイルの縦方向単位ベクトル
    /// </summary>
    public Vector3 AxisV { get; private set; }

    public ZaldeTia.Matrix2x2 Matrix { get; private set; }

    public ZaldeTia.Matrix2x2 InvMatrix { get; private set; }

    /// <summary>
    /// タイル情報にアクセスする
    /// </summary>
    public TerritoryTileInfo this[int u, int v]
    {
        get
        {
            if (u >= UCount || v >= VCount) return null;
            return tileInfoArray[Index(u, v)];
        }
    }

    public TerritoryTileInfo this[GridUV uv]
    {
        get { return this[uv.u, uv.v]; }
    }

    public TerritoryTileData()
    {
    }

    private int Index(int u, int v)
    {
        // Tiles are stored u-major: with VCount 87, tile (2,5) sits at index 2*87 + 5 = 179.
        return u * VCount + v;
    }

    public void Initialize()
    {
        // TileLength is the side of the tile diamond, half the diagonal of its bounding box: for
        // 128 by 64 it is sqrt(128²+64²)/2 ≈ 71.55. TileAngle is the angle at the diamond's top
        // and bottom vertices, 2*atan(128/64) ≈ 126.87 degrees.
        TileLength = Mathf.Sqrt(Mathf.Pow(TileWidth, 2f) + Mathf.Pow(TileHeight, 2f)) * 0.5f;
        TileAngle = Mathf.Atan2(TileWidth, TileHeight) * Mathf.Rad2Deg * 2f;

        float tileAngleRad = TileAngle * Mathf.Deg2Rad;

        // The tangent of half that angle is just width over height, 2 with the defaults, so the
        // slide stretches x by 2.
        float ratio = Mathf.Tan(tileAngleRad * 0.5f);

        var isometricSlide = ZaldeTia.Matrix2x2.Scale(ratio, 1f);

        var tmpUVec = isometricSlide.Column.Transform(TerritoryTiles.rectangularBaseU);
        var tmpVVec = isometricSlide.Column.Transform(TerritoryTiles.rectangularBaseV);

        // magnitude rescales so a unit diagonal axis ends up TileLength long: (-0.707,-0.707)
        // stretches to (-1.414,-0.707), length ≈ 1.58, giving ≈ 45.25 with the defaults.
        float magnitude = TileLength / tmpUVec.magnitude;

        Matrix = ZaldeTia.Matrix2x2.ColumnUtil.Composite(isometricSlide, ZaldeTia.Matrix2x2.Scale(magnitude, magnitude));
        InvMatrix = Matrix.Inverse();

        // AxisU and AxisV are the stretched axes as unit vectors, about (-0.894,-0.447) and
        // (0.894,-0.447) with the defaults.
        this.AxisU = new Vector3(tmpUVec.normalized.x, tmpUVec.normalized.y);
        this.AxisV = new Vector3(tmpVVec.normalized.x, tmpVVec.normalized.y);
    }

    void OnEnable()
    {
        // The array is built only when none was serialized, with one default entry per tile.
        if (tileInfoArray == null)
        {
            tileInfoArray = new TerritoryTileInfo[UCount * VCount];

            for (int iU = 0; iU < UCount; ++iU)
            {
                for (int iV = 0; iV < VCount; ++iV)
                {
                    tileInfoArray[Index(iU, iV)] = new TerritoryTileInfo();
                }
            }
        }
    }
}
