/// <summary>
/// One day's reward in a login bonus. IsReceived matches oprLoginBonusId against the current
/// special bonus first and then the normal one, and searches that bonus's user history for this
/// reward's id.
/// </summary>
public class OprLoginBonusReward
{
	public enum Category
	{
		Crystal,
		Money,
		Item,
		Costume,
		DecorationFacility,
	}

	public int id;
	public int oprLoginBonusId;
  	public int day;
	public Category rewardCategory;
	public int? mstItemId;
	public int? mstDecorationFacilityId;
	public int? mstCostumeId;
	public int? mstCostumeColorId;
	public int amount;
	public bool isRecommended;


	/// <summary>
	/// 受け取られているか
	/// </summary>
	public bool IsReceived {
		
		get {
			//特別なログインボーナスなら
			if (Game.Opr.specialLoginBonus.id == oprLoginBonusId)
			{
				return Game.User.loginBonus.specialLoginBonusHistories.Exists(h => h.oprLoginBonusRewardId == this.id);
			}
			//普通のログインボーナスなら
			if (Game.Opr.normalLoginBonus.id == oprLoginBonusId)
			{
				return Game.User.loginBonus.normalLoginBonusHistories.Exists(h => h.oprLoginBonusRewardId == this.id);
			}
			// Rewards of any other bonus report as not received.
			return false;
		}
	}
}
