/*
 * Holds a costume donation event period; IsActive is true while the current game time lies between
 * startAt and endAt, inclusive.
 */
using UnityEngine;
using UniRx;

public class EvtCostumeDonation
{
	public GameTime startAt;
	public GameTime endAt;

	public EvtCostumeDonation ()
	{
	}

	public bool IsActive {
		get {
			return (startAt <= GameTime.Now && GameTime.Now <= endAt);
		}
	}

	public static EvtCostumeDonation Current { get { return Game.Evt.costumeDonation; } }
}
