/*
 * One row of the balloon ranking, holding the player's point, rank and profile. A static call
 * fetches a ranking page, optionally by page number or by user id.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UniRx;
using UniPromise;
using Api;

public class BalloonRankingModel : BaseModel
{
    public struct Page
    {
        public int max;
        public int current;
        public List<BalloonRankingModel> rankings;
    }

    public int point;
    public int rankNum;

    // アバター情報
    public Data.UserProfile player;

    /// <summary>
    /// Built from player on first read and cached; it returns null while player is null.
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

    public BalloonRankingModel() : base() {}

    public static void Index(int? page, int? userId, Action<Page> onSuccess, Action<string> onConflict)
    {
        BalloonRankingApi.Index(page, userId).Done(onSuccess).Conflict(onConflict);
    }
}
