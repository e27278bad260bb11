/*
 * Pond tile of 4×6 cells that snaps to the grid after base start-up and answers taps with a butler
 * hint message.
 */
using UnityEngine;
using UniLinq;

public class Pond : TileObject
{
	private readonly GridUV sizeUV = new GridUV(4, 6);

	public override GridUV GetGridSize()
	{
		return sizeUV;
	}

	public override void Start()
	{
		base.Start();
		AdjustGridPosition();
	}

	public override void OnTap(bool isHome)
	{
		base.OnTap(isHome);

		var hint = Localization.Get("Pond.ButlerMessage");

		AvatarConfirmWindow.GenerateOKAsButler(hint, AnimationRequest.Avatar.Unskillful(null));
	}
}
