/*
 * A help entry pairing another player's profile with one of their cargos. Static calls fetch or
 * shuffle the help list for one help type.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UniRx;
using UniPromise;
using Api;

public class BalloonHelpModel : BaseModel
{
    // アバター情報
    public Data.UserProfile player;

    // 荷物
    public BalloonCargoModel cargo;

    /// <summary>
    /// Built from player on first read and reset by Copy. While player is null the property returns
    /// null and nothing is cached.
    /// </summary>
    private UserProfileModel userProfile;
    public UserProfileModel UserProfile {
        get {
            if (player == null)
                return null;
            if (userProfile == null)
                userProfile = new UserProfileModel(player);

            return userProfile;
        }
    }

    public BalloonHelpModel() : base() {}

    public void Copy(BalloonHelpModel model)
    {
        id = model.id;
        player = model.player;
        cargo = model.cargo;
        userProfile = null;
    }

    public static void Index(BalloonCargoModel.HelpType helpType, Action<List<BalloonHelpModel>> onSuccess)
    {
        BalloonHelpApi.Index(helpType).Done(onSuccess);
    }

    public static void Shuffle(BalloonCargoModel.HelpType helpType, Action<List<BalloonHelpModel>> onSuccess, Action<string> onConflict)
    {
        // Shuffle passes conflicts on to onConflict, while Index registers no conflict handler.
        BalloonHelpApi.Shuffle(helpType).Done(onSuccess).Conflict(onConflict);
    }
}
