/*
 * Holds a rank-point fever period with a multiplier, which Model.Evt applies through
 * GetCampaignRankPoint while IsFever holds.
 */
using System;

[Serializable ()]
public class EvtKingOrderFever
{
	public GameTime startAt;
	public GameTime endAt;
	public float multiplier;

	public EvtKingOrderFever ()
	{

	}
	
	public bool IsFever {
		get {
			var now = GameTime.Now;
			return startAt <= now && now <= endAt;
		}
	}
}
