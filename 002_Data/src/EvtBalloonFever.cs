/*
 * Holds one fever period of a balloon event, with a multiplier and an inclusive time window tested
 * against a given time.
 */
using UnityEngine;
using UniRx;

public class EvtBalloonFever
{
	public int id;
	public int evtBalloonId;
	public float magnification;
	public GameTime startAt;
	public GameTime endAt;

	public EvtBalloonFever ()
	{

	}

	public bool IsFever (GameTime nowTime)
	{
		if (startAt <= nowTime && nowTime <= endAt)
			return true;

		return false;
	}
}
