/*
 * Holds one login bonus record: its day count, bonus type, optional bonus id and last receipt
 * time. It checks for the special type and for a receipt earlier than
 * GameTimeHelper.BeginningOfDay(0), and it can be copied into a Reward struct that has the same
 * fields and checks.
 */
using UniPromise;


public class LoginBonusModel : BaseModel
{
  public int currentDay;
  public LoginBonusType loginBonusType;
  public int? loginBonusId;
  public GameTime receivedAt;

  public LoginBonusModel()
  {
  }

  public struct Reward
  {
    public int currentDay;
    public LoginBonusType loginBonusType;
    public int? loginBonusId;
    public GameTime receivedAt;

    public bool IsSpecial
    {
      get { return loginBonusType == LoginBonusType.SpecialLoginBonus; }
    }

    public bool IsUnreceivedToday
    {
      get { return receivedAt < GameTimeHelper.BeginningOfDay(0); }
    }
  }

  public bool IsSpecial
  {
    get { return loginBonusType == LoginBonusType.SpecialLoginBonus; }
  }

  public bool IsUnreceivedToday
  {
    get { return receivedAt < GameTimeHelper.BeginningOfDay(0); }
  }

  /// <summary>
  /// Reward is a struct, so the result is a separate copy that later edits to this model do not
  /// change.
  /// </summary>
  public Reward ConvartModelToLoginBonusReward()
  {
    return new Reward
    {
      currentDay = currentDay,
      loginBonusType = loginBonusType,
      loginBonusId = loginBonusId,
      receivedAt = receivedAt
    };
  }

  public static Promise<Reward> Receive()
  {
    return null;
  }
}
