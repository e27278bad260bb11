/*
 * Sends a player's actions on a friend's business request to the server. Each method builds its
 * path with MakePath from the fixed base path, the request's id and an action segment, then issues
 * a PATCH or GET through the inherited helpers and returns the resulting promise. The assign,
 * ob_assign and unassign calls read the business model's SelectingRequestDisplayNumber at call
 * time and send it with the form. Assign and OBAssign resolve to a parsed FriendAssigned. Unassign
 * and Finish use AsUnit, so the caller learns only whether the call succeeded.
 */
using UniRx;
using UniPromise;
using UnityEngine;

namespace Api
{
    public class BusinessFriendRequestApi : ServerApi
    {
        static readonly string basePath = "/api/businesses/friend_requests";

        // PATCH /api/businesses/friend_requests/:id/assign
        public static Promise<BusinessRequestModel.FriendAssigned> Assign(
            BusinessRequestModel request,
            BusinessModel business,
            AvatarModel avatar
        )
        {
            WWWForm payload = new WWWForm();
            // The avatar id is sent as its string form. The server uses it to tell which avatar is
            // assigned.
            payload.AddField("avatar_id", avatar.id.ToString());
            payload.AddField("display_number", business.SelectingRequestDisplayNumber);

            return Patch<BusinessRequestModel.FriendAssigned>(MakePath(basePath, request.id, "assign"), payload);
        }

        // PATCH /api/businesses/friend_requests/:id/ob_assign
        public static Promise<BusinessRequestModel.FriendAssigned> OBAssign(
            BusinessRequestModel request,
            BusinessModel business
        )
        {
            WWWForm payload = new WWWForm();
            payload.AddField("display_number", business.SelectingRequestDisplayNumber);

            return Patch<BusinessRequestModel.FriendAssigned>(MakePath(basePath, request.id, "ob_assign"), payload);
        }

        // PATCH /api/businesses/friend_requests/:id/unassign
        public static Promise<Unit> Unassign(
            BusinessRequestModel request,
            BusinessModel businessModel
        )
        {
            WWWForm payload = new WWWForm();
            payload.AddField("display_number", businessModel.SelectingRequestDisplayNumber);
            // AsUnit drops whatever body the server returns. Only completion or failure reaches
            // the caller.
            return Patch(MakePath(basePath, request.id, "unassign"), payload).AsUnit();
        }

        // PATCH /api/businesses/friend_requests/:id/finish
        public static Promise<Unit> Finish(
            BusinessRequestModel request,
            BusinessModel businessModel
        )
        {
            WWWForm payload = new WWWForm();
            // The "R" format writes the end time in the RFC 1123 pattern. endAt must hold a value
            // here, because its Value is read without a check.
            payload.AddField("end_at", request.endAt.Value.ToString("R"));
            return Patch(MakePath(basePath, request.id, "finish"), payload).AsUnit();
        }

        /// <summary>
        /// GET on the request's helpers sub-path with no form. The response is parsed as
        /// RequestHelpers.
        /// </summary>
        public static Promise<BusinessRequestModel.RequestHelpers> Helpers(BusinessRequestModel request)
        {
            return Get<BusinessRequestModel.RequestHelpers>(MakePath(basePath, request.id, "helpers"));
        }
    }
}
