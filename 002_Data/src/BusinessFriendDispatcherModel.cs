/*
 * Holds one friend entry, made of a player profile and a business request. It fetches lists of
 * such entries through the API's Index and Shuffle promises.
 */
using System.Collections.Generic;
using UnityEngine;
using UniPromise;

public class BusinessFriendDispatcherModel : BaseModel {
    public Data.UserProfile player;
    public BusinessRequestModel businessRequest;

    private UserProfileModel userProfile;

    public UserProfileModel UserProfile {
        get {
            if (player == null) {
                return null;
            }

            // The wrapper is built once and cached, so changing player later keeps the old
            // wrapper. A null player returns null and leaves the cache alone.
            return userProfile ?? (userProfile = new UserProfileModel(player));
        }
    }

    /// 自分にビジネス支援を試してくれた友達一覧
    public static Promise<List<BusinessFriendDispatcherModel>> Index() {
        return Api.BusinessFriendDispatcherApi.Index();
    }

    public static Promise<List<BusinessFriendDispatcherModel>> Shuffle() {
        return Api.BusinessFriendDispatcherApi.Shuffle();
    }
}
