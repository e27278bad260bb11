/*
 * Steps toward the target at speed times speedScale, scaled by Time.deltaTime each frame.
 */
using UnityEngine;

public class Move2DUniformLinear : Move2DBase {
	
	private float speed;
	
	public Move2DUniformLinear (Transform transform, float speed, Mode mode = Mode.World) : base(transform, mode)
	{
		this.speed = speed;
	}
	
	public float Speed {
		get { return speedScale*speed; }
	}
	
	public override void Update ()
	{
		float step = Speed*Time.deltaTime;
		
		Vector2 toTarget = target-Position;
		float dist2 = toTarget.sqrMagnitude;
		
		//歩いていって近づいたら直接移動する
		if (dist2 < step*step) {
			velocity = (target-Position);
			Position = target;
		} else if(dist2 < sqrEpsilon) {
			//Do nothing
		} else {
			velocity = step*toTarget.normalized;
			Position += velocity;
		}
	}
}
