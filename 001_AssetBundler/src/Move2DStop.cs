/*
 * Mover whose Update leaves the transform where it is.
 */
using UnityEngine;

public class Move2DStop : Move2DBase
{
	public Move2DStop(Transform transform) : base(transform) {}
	
	public override void Update ()
	{
		//デフォルトでは何もしない
	}
}
