/*
 * Parade foot stool tile that snaps to the grid before base start-up and exposes where the
 * participation reward icon is drawn.
 */
using UnityEngine.Assertions;
using UniRx;

public class ParadeFootStool : TileObject
{
    [UnityEngine.SerializeField] private ProductPosition participationRewardIconPos;

	public ProductPosition ParticipationRewardIconPos
	{
		get { return participationRewardIconPos; }
	}

	public override void Start()
	{
		AdjustGridPosition();

		base.Start();
	}

	protected override void SetSortingLayer()
	{
		foreach(var renderer in this.renderers)
		{
			// Only background sprites are given a layer here.
			if(bgSprites.Contains(renderer))
			{
				renderer.sortingLayerName = "FacilityGround";
			}
		}
	}
}
