/*
 * Holds a page of helper entries with max and current counts. It loads that page for oneself or
 * for friends through callback wrappers around API promises.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniPromise;
using UniRx;


public class BusinessHelperModel : BaseModel {
    public struct Helper {
        public int helperId;
        public int count;
        public Data.UserProfile player;

        private UserProfileModel userProfile;

        public UserProfileModel UserProfile {
            get {
                if (player == null) {
                    return null;
                }

                // Helper is a struct, so the cache fills only the copy this getter runs on. A
                // Helper read from the helpers list is a fresh copy each time and builds its own
                // wrapper.
                return userProfile ?? (userProfile = new UserProfileModel(player));
            }
        }
    }

    public int max;
    public int current;

    public List<Helper> helpers;

    /// 自身のヘルパー一覧を取得
    public static void MyHelper(int page, Action<BusinessHelperModel> onSuccess, Action<string> onConflict = null) {
        // onSuccess must not be null, because its Invoke is bound here. onConflict, null by
        // default, is handed to Conflict as is.
        Api.BusinessHelperApi.MyHelper(page)
            .Done(onSuccess.Invoke)
            .Conflict(onConflict);
    }

    /// 友達のヘルパー一覧を取得
    public static void FriendHelper(int page, Action<BusinessHelperModel> onSuccess, Action<string> onConflict = null) {
        Api.BusinessHelperApi.FriendHelper(page)
            .Done(onSuccess.Invoke)
            .Conflict(onConflict);
    }
}
