/// <summary>
/// Static helpers for event text. One family-name template is filled from a cargo's packed user
/// name or from either business-request model's user name. A receivable-reward notice is built from
/// the month and day of a game time.
/// </summary>
public class EvtDecorator
{
	public EvtDecorator()
	{
	}

	public static string FamilyName(BalloonCargoModel cargo)
	{
		return Localization.Format("User.FamilyName", cargo.PackedUserName);
	}

	public static string FamilyName(BusinessRequestModel request)
	{
		return Localization.Format("User.FamilyName", request.userName);
	}

	public static string FamilyName(BusinessRequestHelperModel request)
	{
		return Localization.Format("User.FamilyName", request.userName);
	}

	public static string ReceivableReward(GameTime displayUntil)
	{
		return Localization.Format("EventReward.ExistReceivable", displayUntil.Month, displayUntil.Day);
	}
}
