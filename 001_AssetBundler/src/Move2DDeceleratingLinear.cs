/*
 * Moves in a straight line from the position held at SetTarget, covering decrementRate of the
 * remaining distance for each 1/30 s of real time scaled by speedScale, so it slows near the
 * target. Timing uses Time.realtimeSinceStartup, so Time.timeScale has no effect.
 */
using UnityEngine;

//フレーム数固定の直線移動

public class Move2DDeceleratingLinear : Move2DBase {
	
	/// <summary>
	/// 一フレームあたりの秒数
	/// </summary>
	private const float secondPerFps = 1f/30f;
	
	/// <summary>
	/// 一フレーム間に対する移動量の割合
	/// </summary>
	private float decrementRate; //0-1
	
	private float startTime; //動き始めた時刻
	private Vector2 startPos; //出発地
	private Vector2 targetDir; //到着地への方向
	private float distance; //到着地までの距離
	
	public float DecrementRate {
		get { return decrementRate; }
	}
	
	public Move2DDeceleratingLinear(Transform transform, float decrementRate, Mode mode = Mode.World) : base(transform, mode) {
		this.decrementRate = decrementRate;
	}
	
	public override void SetTarget (Vector2 target)
	{
		base.SetTarget (target);
		startTime = Time.realtimeSinceStartup;
		startPos = Position;
		
		Vector2 toTarget = target-Position;
		targetDir = toTarget.normalized;
		distance = toTarget.magnitude;
	}
	
	public override void Update ()
	{
		if (IsArrivedTarget) {
			Position = target;
			return;
		}
		
		float time = (Time.realtimeSinceStartup-startTime);
		time *= this.speedScale;
		float param = time/secondPerFps;
				
		Vector2 lastPos = Position;
		Position = startPos+DistanceFromStart(param)*targetDir;
		velocity = Position-lastPos;
		
		// The curve only approaches the target, so the mover snaps to it once inside 0.5 units.
		if (IsArrivedTarget) {
			Position = target;
		}
	}
	
	private float DistanceFromStart(float param) {
		// After n steps, distance×(1−(1−rate)^n) is covered; rate 0.5 and distance 10 give 5 after
		// one step and 7.5 after two.
		return distance*(1-Mathf.Pow(1-decrementRate, param));
	}
}
