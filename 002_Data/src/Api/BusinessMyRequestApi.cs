/*
 * Sends the player's actions on their own business requests to the server. It has the same assign,
 * ob_assign, unassign, finish and helpers calls as the friend-request API, but under the
 * my_requests path, plus ready and delete. Every path comes from MakePath with the request id and,
 * where there is one, an action segment. Calls that need the display slot read the business
 * model's SelectingRequestDisplayNumber when they run.
 */
using UniRx;
using UniPromise;
using UnityEngine;

namespace Api
{
    public class BusinessMyRequestApi : ServerApi
    {
        static readonly string basePath = "/api/businesses/my_requests";

        // PATCH /api/businesses/my_requests/:id/assign
        public static Promise<Unit> Assign(
            BusinessRequestModel request,
            BusinessModel businessModel,
            AvatarModel avatar
        )
        {
            WWWForm payload = new WWWForm();
            payload.AddField("avatar_id", avatar.id.ToString());
            payload.AddField("display_number", businessModel.SelectingRequestDisplayNumber);

            // Unlike the friend variant, this Assign discards the response with AsUnit. Callers
            // get no assignment result back.
            return Patch(MakePath(basePath, request.id, "assign"), payload).AsUnit();
        }
        // PATCH /api/businesses/my_requests/:id/ob_assign
        public static Promise<BusinessRequestModel.OBAssigned> OBAssign(
            BusinessRequestModel request,
            BusinessModel businessModel
        )
        {
            WWWForm payload = new WWWForm();
            payload.AddField("display_number", businessModel.SelectingRequestDisplayNumber);

            // The reply is parsed as OBAssigned, not the FriendAssigned type that the
            // friend-request API uses.
            return Patch<BusinessRequestModel.OBAssigned>(MakePath(basePath, request.id, "ob_assign"), payload);
        }

        // PATCH /api/businesses/my_requests/:id/unassign
        public static Promise<Unit> Unassign(
            BusinessRequestModel request,
            BusinessModel businessModel
        )
        {
            WWWForm payload = new WWWForm();
            payload.AddField("display_number", businessModel.SelectingRequestDisplayNumber);
            return Patch(MakePath(basePath, request.id, "unassign"), payload).AsUnit();
        }

        // PATCH /api/businesses/my_requests/:id/finish
        public static Promise<Unit> Finish(
            BusinessRequestModel request,
            BusinessModel businessModel
        )
        {
            WWWForm payload = new WWWForm();
            // endAt must already hold a value. It is written in the RFC 1123 pattern by the "R"
            // format specifier.
            payload.AddField("end_at", request.endAt.Value.ToString("R"));
            return Patch(MakePath(basePath, request.id, "finish"), payload).AsUnit();
        }

        public static Promise<BusinessRequestModel.RequestHelpers> Helpers(BusinessRequestModel request)
        {
            return Get<BusinessRequestModel.RequestHelpers>(MakePath(basePath, request.id, "helpers"));
        }

        // PATCH /api/businesses/my_requests/:id/ready
        public static Promise<Unit> Ready(
            BusinessRequestModel request
        )
        {
            // Ready carries no form at all. The request id in the path is the only input.
            return Patch(MakePath(basePath, request.id, "ready")).AsUnit();
        }

        // DELETE /api/businesses/my_requests/:id
        public static Promise<BusinessRequestModel> Destroy(
            BusinessRequestModel request
        )
        {
            // MakePath gets only the base and the id, so the DELETE targets
            // "/api/businesses/my_requests/:id". The promise resolves to a BusinessRequestModel
            // parsed from the response.
            return Delete<BusinessRequestModel>(MakePath(basePath, request.id));
        }
    }
}
