/*
 * Sways like the tree but anchors the base at the tile's bottom instead of its center.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwingWeed : SwingTree
{
    protected override void InitShader(Material material)
    {
        GridUV grid = FarmRoot.Territory.Tiles.WorldToUV(transform.position);
        var pos = FarmRoot.Territory.Tiles.TileBottom(grid);
        material.SetFloat("_Offset", Offset);
        material.SetVector("_BasePos", pos);
    }
}
