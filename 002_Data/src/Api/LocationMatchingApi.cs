/*
 * Client side of location-based matching under /api/location_matchings. A match is created either
 * as sender or as receiver, the receiver also naming a room; the returned id feeds Search, whose
 * users are wrapped into models that AvatarSelections accepts. Delete clears the current matching
 * without any id, and the remaining calls read first-marriage status and history, ticket amount
 * and socket server status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using ZaldeTia;
using UniPromise;
using UniRx;
using UnityEngine;

namespace Api
{
    public class LocationMatchingApi : ServerApi
    {
        readonly static string path = "/api/location_matchings";

        public LocationMatchingApi()
        {
        }

        // SenderでからPOST
        public static Promise<LocationMatchingCreateResult> CreateAsSender(DateTime triggeredAt)
        {
            var param = new WWWForm();
            param.AddField("role", "sender");
            // H gives the hour in 24-hour form without a leading zero, fff keeps milliseconds and
            // zzz appends the UTC offset such as +09:00; CreateAsReceiver uses the same pattern.
            param.AddField("triggered_at", triggeredAt.ToString("yyyy-MM-dd H:mm:ss.fff zzz"));
            return Post<LocationMatchingCreateResult>(path, param);
        }

        // Receiverでから POST
        public static Promise<LocationMatchingCreateResult> CreateAsReceiver(DateTime triggeredAt, int roomId)
        {
            var param = new WWWForm();
            param.AddField("role", "receiver");
            param.AddField("triggered_at", triggeredAt.ToString("yyyy-MM-dd H:mm:ss.fff zzz"));
            // The room id is converted to a string before it is added.
            param.AddField("room_id", roomId.ToString());
            return Post<LocationMatchingCreateResult>(path, param);
        }

        public static Promise<List<LocationMatchingUserModel>> Search(int locationMatchingId)
        {
            var param = new WWWForm();
            param.AddField("location_matching_id", locationMatchingId);

            // Each raw LocationMatchingUser is wrapped in a LocationMatchingUserModel, keeping the
            // order the server returned.
            return Get<List<LocationMatchingUser>>(path + "/search", param)
                .Select(d => d.Select(mu => new LocationMatchingUserModel(mu)).ToList());
        }

        // Search取れないとき ちゃんと切れているかわからないので呼ぶ実装
        public static Promise<Unit> Delete()
        {
            // Qualified with ServerApi so the call reaches the base helper rather than this
            // class's own parameterless Delete.
            return ServerApi.Delete(path + "/delete").AsUnit();
        }

        public static Promise<List<AvatarModel>> AvatarSelections(LocationMatchingUserModel match)
        {
            var param = new WWWForm();
            param.AddField("user_id", match.UserId);
            return Get<List<AvatarModel>>(path + "/avatar_selections", param);
        }

        public static Promise<bool> IsFirstMarriage(int fromUserId, int toUserId)
        {
            var param = new WWWForm();
            param.AddField("from_user_id", fromUserId);
            param.AddField("to_user_id", toUserId);
            // Reads the flag out of a string-keyed dictionary; the indexer throws if the response
            // lacks is_first_marriage.
            return Get<Dictionary<string, bool>>(path + "/is_first_marriage", param).Select(d => d["is_first_marriage"]);
        }

        // 内部でオフセットを計算するページングAPI
        public static Promise<Pager<FriendUser>> MarriageHistory(int page, int per)
        {
            var param = new WWWForm();
            param.AddField("page", page);
            param.AddField("per", per);
            return Get<Pager<FriendUser>>(path + "/first_marriage_histories", param);
        }

        public static Promise<TicketAmount> TicketAmount()
        {
            return Get<TicketAmount>(path + "/ticket_amount");
        }

        public static Promise<SocketServerStatus> SocketServerStatus()
        {
            return Get<SocketServerStatus>(path + "/socket_server_status");
        }
    }
}
