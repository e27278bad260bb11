/// <summary>
/// Chooses the animation for a member on the parade assignment screen. A member gets the tired
/// animation, with no override name, when it is not a butler, has not joined, and its manneri
/// record from Game.User.ParadeBundle's FindOrCreateManneri is flagged. Otherwise the comparer's
/// key decides: idle for the charm key, the recommended grade for the recommend subkey, or else the
/// plain aptitude grade, both from the member's fulfillment. Joined members then get the Parade or
/// FriendParade override.
/// </summary>
public class ParadeAssignDecorator
{
	public ParadeAssignDecorator()
	{
	}

	public static AnimationRequest GetAnimationRequest(ParadeMemberComparer comparer, ParadeMemberModel member, bool joined)
	{
		AnimationRequest animationRequest;
		if (!member.IsButler && !joined && Game.User.ParadeBundle.FindOrCreateManneri(member.AvatarId.Value).IsManneri)
		{
			return AnimationRequest.Avatar.Tired(null);
		}
		if (comparer.IsCharmKey)
		{
			animationRequest = AnimationRequest.Avatar.Idle(null);
		}
		else if (comparer.IsRecommendSubKey)
		{
			animationRequest = EvtParadeReceptionDecorator.AptitudeAnimation(EvtParadeReception.GetRecomendAptitudeGrade(comparer.GetFulfillment(member)));
		}
		else
		{
			animationRequest = EvtParadeReceptionDecorator.AptitudeAnimation(EvtParadeReception.GetAptitudeGrade(comparer.GetFulfillment(member)));
		}
		if (joined)
		{
			if (member.IsForeign)
			{
				animationRequest.overrideName = "FriendParade";
			}
			else
			{
				animationRequest.overrideName = "Parade";
			}
		}
		return animationRequest;
	}
}
