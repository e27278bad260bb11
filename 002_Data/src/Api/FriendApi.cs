/*
 * Reads and changes friend data under /api/friends. It covers looking up a user by code, paging
 * through real, game and related users, paging avatars sent to or received from a friend, deleting
 * a friend and reading popularity. Most methods parse a raw Data type and wrap it in a model
 * through Select, so callers see model types. Popularity returns the raw FriendPopularity.
 */
using UnityEngine;
using UniPromise;
using Data;
using System.Collections.Generic;
using Unit = UniRx.Unit;

namespace Api
{
    public class FriendApi : ServerApi
    {
        private static readonly string path = "/api/friends";

        public static Promise<FriendUserModel> Search(string userCode)
        {
            var param = new WWWForm();
            param.AddField("user_code", userCode);
            // A null response resolves to null instead of a model built from nothing.
            return ServerApi.Get<FriendUser>(path + "/search", param).Select((FriendUser d) => d == null ? null : new FriendUserModel(d));
        }

        public static Promise<FriendPagerModel> RealUsers(int page, List<int> rankCategories, string sort, bool isDesc, string searchName)
        {
            var param = new WWWForm();
            param.AddField("page", page);
            param.AddField("sort", sort);
            // isDesc maps to order=desc or order=asc. The nickname field is sent only when
            // searchName has text.
            param.AddField("order", isDesc ? "desc" : "asc");
            if (!string.IsNullOrEmpty(searchName))
                param.AddField("nickname", searchName);
            // rankCategories must not be null, because ForEach is called on it. Each entry is sent
            // as a repeated rank_categories[] field, and an empty list sends none.
            rankCategories.ForEach((c) => { param.AddField("rank_categories[]", c); });
            return ServerApi.Get<Pager<Friend>>(path + "/real_users", param).Select((Pager<Friend> d) => new FriendPagerModel(d));
        }

        /// <summary>
        /// Takes the same parameters as RealUsers and sends them to /game_users.
        /// </summary>
        public static Promise<FriendPagerModel> GameUsers(int page, List<int> rankCategories, string sort, bool isDesc, string searchName)
        {
            var param = new WWWForm();
            param.AddField("page", page);
            param.AddField("sort", sort);
            param.AddField("order", isDesc ? "desc" : "asc");
            if (!string.IsNullOrEmpty(searchName))
                param.AddField("nickname", searchName);
            rankCategories.ForEach((c) => { param.AddField("rank_categories[]", c); });
            return ServerApi.Get<Pager<Friend>>(path + "/game_users", param).Select((Pager<Friend> d) => new FriendPagerModel(d));
        }

        public static Promise<RelationUserPagerModel> RelationUsers(int page)
        {
            var param = new WWWForm();
            param.AddField("page", page);
            return ServerApi.Get<Pager<RelationUser>>(path + "/relation_users", param).Select((Pager<RelationUser> d) => new RelationUserPagerModel(d));
        }

        public static Promise<AvatarPagerModel> SentAvatars(FriendModel friend, int page)
        {
            var param = new WWWForm();
            param.AddField("page", page);
            // The friend's Id goes into the path, e.g. friend 12 and page 2 request
            // /api/friends/12/sent_avatars with page=2.
            return ServerApi.Get<Pager<AvatarModel>>(path + "/" + friend.Id + "/sent_avatars", param).Select((Pager<AvatarModel> d) => new AvatarPagerModel(d));
        }

        public static Promise<AvatarPagerModel> ReceivedAvatars(FriendModel friend, int page)
        {
            var param = new WWWForm();
            param.AddField("page", page);
            return ServerApi.Get<Pager<AvatarModel>>(path + "/" + friend.Id + "/received_avatars", param).Select((Pager<AvatarModel> d) => new AvatarPagerModel(d));
        }

        public static Promise<Unit> Delete(int friendId)
        {
            return ServerApi.Delete(path + "/" + friendId).AsUnit();
        }

        public static Promise<FriendPopularity> Popularity()
        {
            return ServerApi.Get<FriendPopularity>(path + "/popularity");
        }
    }
}
