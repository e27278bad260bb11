/*
 * Base for 2D movers that drive a Transform toward a target point, reading and writing world or
 * local position according to mode. Subclasses implement Update and set velocity to the last
 * step's displacement, while SetTarget and BeforeUpdate reset velocity to zero. Arrival means
 * being within 0.5 units of the target.
 */
using UnityEngine;

public abstract class Move2DBase
{
	public enum Mode {
		World,
		Local,
	}
	protected Mode mode;
	protected Transform cachedTransform;
	
	protected const float epsilon = 0.5f;
	protected const float sqrEpsilon = 0.5f*0.5f;
	
	protected Vector2 Position {
		get {
			if (mode == Mode.Local) {
				return cachedTransform.localPosition;
			} else {
				return cachedTransform.position;
			}
		}
		set {
			// Only x and y come from the value; z keeps the transform's current depth.
			var newPos = (Vector3)value;
			if (mode == Mode.Local) {
				var oldPos = cachedTransform.localPosition;
				newPos.z = oldPos.z;
				cachedTransform.localPosition = newPos;
			} else {
				newPos.z = cachedTransform.position.z;
				cachedTransform.position = newPos;
			}
		}
	}
	
	protected Vector2 target;
	protected Vector2 velocity;
	protected float speedScale;
	
	public Move2DBase(Transform transform, Mode mode = Mode.World) {
		this.mode = mode;
		cachedTransform = transform;
		speedScale = 1;
		// The starting target is the current position, so a new mover counts as arrived.
		SetTarget(Position);
	}
	
	public Vector2 Velocity {
		get {
			return velocity;
		}
	}
	
	public Vector2 Target {
		get {
			return target;
		}
	}
	
	public float SpeedScale {
		get {
			return speedScale;
		}
		set {
			speedScale = value;
		}
	}
	
	public bool IsArrivedTarget {
		get {
			return (target - Position).sqrMagnitude < sqrEpsilon;
		}
	}
	
	public virtual void SetTarget(Vector2 target) {
		this.target = target;
		velocity = Vector2.zero;
	}
	
	public virtual void BeforeUpdate() {
		velocity = Vector2.zero;
	}
	
	public abstract void Update();
}
