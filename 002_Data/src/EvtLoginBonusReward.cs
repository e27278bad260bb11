/*
 * Holds an event login bonus reward, whose public fields back the property overrides of
 * Model.LoginBonusRewardBase, so code written against the base type can read these values.
 */
using UnityEngine;

public class EvtLoginBonusReward : Model.LoginBonusRewardBase
{
	public int evtLoginBonusId;
	public int dayNumber;
	public Model.LoginBonusRewardCategory rewardCategory;
	public int? rewardId;
	public int? rewardSubId;
	public int amount;

	public EvtLoginBonusReward ()
	{

	}

	public int EvtLoginBonusId { get { return evtLoginBonusId; } }
	public override int DayNumber { get { return dayNumber; } }
	public override Model.LoginBonusRewardCategory RewardCategory { get { return rewardCategory; } }
	public override int? RewardId { get { return rewardId; } }
	public override int? RewardSubId { get { return rewardSubId; } }
	public override int Amount { get { return amount; } }
}
