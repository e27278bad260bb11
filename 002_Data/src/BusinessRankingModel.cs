/*
 * Holds one ranking entry with points, rank and player. It loads paged point or support rankings
 * through callback wrappers around API promises. Page groups the entries with max and current
 * values. The profile wrapper is built from player on first read and then cached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniPromise;

public class BusinessRankingModel : BaseModel {

    public struct Page {
        public int max;
        public int current;
        public List<BusinessRankingModel> rankings;
    }

    public int point;
    public int rankNum;

    public Data.UserProfile player;
    private UserProfileModel userProfile;

    public UserProfileModel UserProfile {
        get {
            if (player == null) {
                return null;
            }
            return userProfile ?? (userProfile = new UserProfileModel(player));
        }
    }

    /// <summary>
    /// page and userId may be null and are passed to the API unchanged. onSuccess receives the
    /// whole Page, and onConflict, null by default, goes to Conflict.
    /// </summary>
    public static void PointRanking(int? page, int? userId, Action<Page> onSuccess, Action<string> onConflict = null) {
        Api.BusinessRankingApi.PointRanking(page, userId)
            .Done(pg => {
                onSuccess(pg);
            })
            .Conflict(onConflict);
    }

    public static void SupportRanking(int? page, int? userId, Action<Page> onSuccess, Action<string> onConflict = null) {
        Api.BusinessRankingApi.SupportRanking(page, userId)
            .Done(pg => {
                onSuccess(pg);
            })
            .Conflict(onConflict);
    }
}
