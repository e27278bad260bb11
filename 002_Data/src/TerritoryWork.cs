/*
 * Holds one TerritoryAttribute per tile, sized from the territory tiles at construction, so those
 * tiles must already exist.
 */
using UnityEngine;

public class TerritoryWork
{
    private TerritoryAttribute[,] attributes;

    public TerritoryWork()
    {
        int countU = FarmRoot.Territory.Tiles.UCount;
        int countV = FarmRoot.Territory.Tiles.VCount;
        attributes = new TerritoryAttribute[countU, countV];

        for (int u = 0; u < countU; ++u)
        {
            for (int v = 0; v < countV; ++v)
            {
                attributes[u, v] = new TerritoryAttribute(u, v);
            }
        }
    }

    public TerritoryAttribute this[int u, int v]
    {
        // This indexer has no range check, so out-of-range indices throw, while Get returns null
        // instead.
        get { return attributes[u, v]; }
    }

    public TerritoryAttribute this[GridUV point]
    {
        get { return this[point.u, point.v]; }
    }

    public TerritoryAttribute Get(int u, int v)
    {
        if (u < 0 || u >= FarmRoot.Territory.Tiles.UCount) return null;
        if (v < 0 || v >= FarmRoot.Territory.Tiles.VCount) return null;

        return attributes[u, v];
    }

    public TerritoryAttribute Get(GridUV uv)
    {
        return Get(uv.u, uv.v);
    }
}
