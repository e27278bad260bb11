/*
 * Parade gate tile of 1×3 cells: every cell of its footprint is registered as walkable before base
 * start-up, and its render order and depth are fixed at zero.
 */
using UnityEngine.Assertions;
using UniRx;

public class ParadeGate : TileObject
{
	public override void Start()
	{
		AdjustGridPosition();

		FarmRoot.Territory.Tiles.ForEachTile(GridUV.zero, GetGridSize(), (GridUV uv) =>
		{
			this.walkableLocalTile.Add(uv);
		});

		base.Start();
	}

	public override GridUV GetGridSize()
	{
		return new GridUV(1, 3);
	}

	protected override void UpdateOrders()
	{
		SetOrderInLayer(0);
		SetDepth(0f);
	}

	protected override void SetSortingLayer()
	{
		foreach(var renderer in this.renderers)
		{
			if(bgSprites.Contains(renderer))
			{
				renderer.sortingLayerName = "FacilityGround";
			}
			else
			{
				renderer.sortingLayerName = "FacilityProduct";
			}
		}
	}
}
