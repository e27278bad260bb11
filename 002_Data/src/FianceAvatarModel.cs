/*
 * An NPC avatar offered as a fiance for a given avatar, with a helper that groups an array of them
 * by forAvatarId.
 */
using System.Collections.Generic;

public class FianceAvatarModel : NpcAvatarModel
{
    public int forAvatarId;

    public FianceAvatarModel() : base() { }

    public static Dictionary<int, List<FianceAvatarModel>> ToDictionary(FianceAvatarModel[] avatars)
    {
        var dict = new Dictionary<int, List<FianceAvatarModel>>();
        foreach(var avatar in avatars)
        {
            // A new list is created the first time an id appears, and the input order is kept
            // inside each group.
            if (!dict.ContainsKey(avatar.forAvatarId))
            {
                dict.Add(avatar.forAvatarId, new List<FianceAvatarModel>());
            }
            dict[avatar.forAvatarId].Add(avatar);
        }
        return dict;
    }
}
