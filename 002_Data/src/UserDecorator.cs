/*
 * Formats user-facing text. Each FamilyName overload passes a nickname from a different user model
 * into the same User.FamilyName template, relationship helpers pick a label from friendship flags,
 * and last access is shown as a rough elapsed time.
 */
using UnityEngine;

public class UserDecorator
{
    public UserDecorator()
    {
    }

    public static string FamilyName(UserModel user)
    {
        return Localization.Format("User.FamilyName", user.Nickname);
    }

    public static string FamilyName(UserProfileModel user)
    {
        return Localization.Format("User.FamilyName", user.Nickname);
    }

    public static string FamilyName(FriendUserModel friendUser)
    {
        return Localization.Format("User.FamilyName", friendUser.Nickname);
    }

    public static string FamilyName(VisitingUserModel neighborUser)
    {
        return Localization.Format("User.FamilyName", neighborUser.Nickname);
    }

    public static string FamilyName(LocationMatchingUserModel user)
    {
        return Localization.Format("User.FamilyName", user.Nickname);
    }

    public static string FamilyName(ParadeUserModel user)
    {
        return Localization.Format("User.FamilyName", user.Nickname);
    }

    public static string FamilyName(string nickname)
    {
        return Localization.Format("User.FamilyName", nickname);
    }

    /// <summary>
    /// Both is checked first, so a user who is both a real and a game friend gets the Both label;
    /// no flag gives an empty string.
    /// </summary>
    public static string FriendRelationshipText(UserProfileModel user)
    {
        if (user.IsBothFriend) {
            return Localization.Get ("Friend.Both");
        }
        else if (user.IsRealFriend) {
            return Localization.Get ("Friend.Real");
        }
        else if (user.IsGameFriend) {
            return Localization.Get ("Friend.Game");
        }

        return string.Empty;
    }
	
	/// <summary>
	/// Uses the same order and empty fallback as above, but with ChurchResult keys.
	/// </summary>
	public static string ChurchResultFriendRelationshipText(UserProfileModel user)
	{
		if (user.IsBothFriend) {
			return Localization.Get ("ChurchResult.Friend.Both");
		}
		else if (user.IsRealFriend) {
			return Localization.Get ("ChurchResult.Friend.Real");
		}
		else if (user.IsGameFriend) {
			return Localization.Get ("ChurchResult.Friend.Game");
		}
		
		return string.Empty;
	}
    public static string LastAccessedAtText(UserProfileModel user)
    {
        // Takes the seconds from the last access to the game clock's current time and turns them
        // into approximate text.
        int differenceSeconds = GameTimeHelper.SubtractSeconds(GameTime.Now, user.LastAccessedAt);
        return GameTimeHelper.GetAboutTimeText(differenceSeconds);
    }
}
