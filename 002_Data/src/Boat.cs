/*
 * Boat that cycles Idle, Departure, Fishing, Back and Idle again through triggers on a global
 * animator, with OnEndDeparture and OnEndBack closing each move. The component is enabled only
 * while moving, so Update refreshes draw orders only then.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class Boat : FieldObject
{
	public enum State
	{
		Fishing, Idle, Departure, Back,
	}

	[SerializeField] Animator globalAnimator;

	State state;
	public State CurrentState { get { return state; } }

    public System.Action<bool> OnTapped;

	void Update()
	{
		UpdateOrders();
	}

    public override void OnTap(bool isHome){
        base.OnTap(isHome);
        if (!isHome)
        {
            return;
        }

		// Taps reach the listener only at home and only while idle.
		if(OnTapped != null && state == State.Idle){
			OnTapped(isHome);
		}
	}

	public void Departure()
	{
		// Departure is ignored unless idle, so repeated calls cannot retrigger it.
		if (state != State.Idle) return;
		gameObject.SetActive(true);

		PlayMovingAnimation("departure");

		state = State.Departure;
		enabled = true;
	}

	public void Back(bool immediate)
	{
		gameObject.SetActive(true);
		// A boat that is not out fishing settles to Idle at once; an immediate return plays a
		// short clip and settles after 0.5 seconds without entering Back.
		if (state != State.Fishing)
		{
			OnEndBack();
		}
		else if (immediate)
		{
			PlayMovingAnimation("backImmediate");
			Invoke("OnEndBack", 0.5f);
		}
		else
		{
			PlayMovingAnimation("back");
			state = State.Back;
			enabled = true;
		}
	}

	public void OnEndBack()
	{
		state = State.Idle;
		UpdateOrders();
		enabled = false;
	}

	public void OnEndDeparture()
	{
		state = State.Fishing;
		enabled = false;
		// Hidden while fishing; Back reactivates it.
		gameObject.SetActive(false);
	}

	void PlayMovingAnimation(string trigger)
	{
		if (!globalAnimator.enabled)
		{
			globalAnimator.enabled = true;
		}
		globalAnimator.SetTrigger(trigger);
	}
}
