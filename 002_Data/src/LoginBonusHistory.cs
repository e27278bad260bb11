/// <summary>
/// One reward received by a user. It is matched to a reward through oprLoginBonusRewardId.
/// </summary>
public class LoginBonusHistory
{
	public int userId;
	public int oprLoginBonusRewardId;
	public int oprLoginBonusId;
	public bool isSpecial;
	public GameTime createdAt;
}
