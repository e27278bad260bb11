/*
 * Knight version of the parade avatar. It can be placed directly on, or walked along, the parade
 * guide's wait path to the path's last point, where it idles with random variations. Its own tap
 * callback is used first, and the inherited one only when its own is unset.
 */
using ZaldeTia;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParadeKnightControl : ParadeAvatarControl
{
	private const float UniformLinearSpeed = 180f;		// 等速直線運動のspeed

	public new Action<bool, ParadeKnightControl> extraTapTrigger;

	public override void OnTap(bool isHome)
	{
		if (extraTapTrigger != null) {
			extraTapTrigger(isHome, this);
		}
		else if (base.extraTapTrigger != null) {
			base.extraTapTrigger(isHome, this);
		}
	}

	public void PutToStage()
	{
		var path = FarmRoot.ParadeGuide.WaitPointPath;
		// The last point of the wait path is the stage position, the same point where MoveToStage
		// ends.
		this.Position = path[path.Count - 1];
		this.SetDirection(true, true);
		this.ChangeAnimation(AnimationRequest.Parade.Idle(0));
		this.AttachRandomIdleChange();
	}

	public void MoveToStage(Action onArrived)
	{
		StartCoroutine(MoveToStageRoutine(onArrived));
	}

	private IEnumerator MoveToStageRoutine(Action onArrived)
	{
		var pathTracer = new PathTracer();
		var path = FarmRoot.ParadeGuide.WaitPointPath;
		pathTracer.SetPath((GameObject)null, path);

		var move2D = new Move2DUniformLinear(this.transform, UniformLinearSpeed, Move2DBase.Mode.World);
		move2D.SetTarget(pathTracer.Point);
		this.ChangeAnimation(AnimationRequest.Parade.MoveIdle(0));
		// Continues until the tracer is on its final point and the mover has reached it. Each time
		// the mover arrives, the tracer moves on to the next point.
		while (!pathTracer.IsEndPoint || !move2D.IsArrivedTarget) {
			if (move2D.IsArrivedTarget) {
				pathTracer.Next();
				move2D.SetTarget(pathTracer.Point);
			}

			move2D.Update();
			// The two flags are true when the velocity has no upward part and no rightward part
			// respectively, so a zero velocity sets both to true.
			this.SetDirection(Vector2.Dot(move2D.Velocity, Vector2.up) <= 0f,
							   Vector2.Dot(move2D.Velocity, Vector2.right) <= 0f);

			yield return null;
		}
		this.ChangeAnimation(AnimationRequest.Parade.Idle(0));
		this.AttachRandomIdleChange();

		if (onArrived != null) {
			onArrived();
		}
	}
}
