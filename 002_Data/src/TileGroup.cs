/*
 * Ties a tile object to the territory attributes of every tile it covers. It registers itself with
 * each attribute through AddGroup and keeps the list, skipping tiles that have no attribute.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileGroup
{
    private TileObject tileObj;

    private List<TerritoryAttribute> attributes = new List<TerritoryAttribute>();

    public TileGroup(TileObject tileObj)
    {
        Put(tileObj);
    }

    public TileObject Object { get { return tileObj; } }

    public List<TerritoryAttribute> Attributes { get { return attributes; } }

    private void Put(TileObject tileObj)
    {
        attributes.Clear();
        this.tileObj = tileObj;

        foreach (var uv in tileObj.GetUVList())
        {
            var attr = FarmRoot.Territory.GetAttribute(uv);
            if (attr == null) continue;
            attr.AddGroup(this);
            attributes.Add(attr);
        }
    }
}
