/*
 * Pages through sent and received friend requests, creates a request and reports its outcome
 * through callbacks, and accepts or cancels a request. Paged results and accepted friends are
 * wrapped in models, while Create and Cancel resolve to Unit.
 */
using UnityEngine;
using UniPromise;
using JsonData = Data;
using System;
using ZaldeTia;
using Unit = UniRx.Unit;

namespace Api
{
    public class FriendRequestApi : ServerApi
    {
        private static readonly string path = "/api/friend_requests";

        public static Promise<FriendRequestPagerModel> Sent(int page)
        {
            var param = new WWWForm();
            param.AddField("page", page);
            return ServerApi.Get<JsonData.Pager<JsonData.FriendRequest>>(path + "/sent", param).Select((JsonData.Pager<JsonData.FriendRequest> p) => new FriendRequestPagerModel(p));
        }

        public static Promise<FriendRequestPagerModel> Received(int page)
        {
            var param = new WWWForm();
            param.AddField("page", page);
            return ServerApi.Get<JsonData.Pager<JsonData.FriendRequest>>(path + "/received", param).Select((JsonData.Pager<JsonData.FriendRequest> p) => new FriendRequestPagerModel(p));
        }

        public static Promise<Unit> Create(FriendUserModel user, int category, Action onCreated, Action onAccepted, Action onAlreadyReported)
        {
            var param = new WWWForm();
            param.AddField("to_user_id", user.Id);
            param.AddField("category", category);
            // Create chooses a callback by HTTP status: 201 Created calls onCreated, 205 Reset
            // Content calls onAccepted, and 208 Already Reported calls onAlreadyReported. Any
            // other status calls none of them. The callback for the status that arrives must not
            // be null.
            return ServerApi.Post(path, param).Done((HTTPResponse res) =>
            {
                if ((int)res.StatusCode == 201)
                {
                    onCreated();
                }
                else if ((int)res.StatusCode == 205)
                {
                    onAccepted();
                }
                else if ((int)res.StatusCode == 208)
                {
                    onAlreadyReported();
                }
            }).AsUnit();
        }

        public static Promise<FriendModel> Accept(FriendRequestModel friendRequest)
        {
            // Accepting returns the new friend record, wrapped in a FriendModel.
            return ServerApi.Post<JsonData.Friend>(path + "/" + friendRequest.Id + "/accept").Select((JsonData.Friend d) => new FriendModel(d));
        }
        public static Promise<Unit> Cancel(FriendRequestModel friendRequest)
        {
            // Cancel puts the request id in the path and sends no body.
            return ServerApi.Delete(path + "/" + friendRequest.Id + "/cancel").AsUnit();
        }
    }
}
