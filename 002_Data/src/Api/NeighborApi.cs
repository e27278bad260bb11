/*
 * Requests about other players under /api/neighbor: a profile by user id, the next matching
 * neighbor after the current user, a full visit bundle, and two ways of felling a visited player's
 * tree. Visit and both chop-down calls send the target user id in a form, while PlayerInfo puts it
 * in the URL.
 */
using System;
using Data;
using Model;
using UniPromise;
using UniRx;
using UnityEngine;

namespace Api
{
    public class NeighborApi : ServerApi
    {
        public static string path = "/api/neighbor";

        public NeighborApi()
        {
        }

        public static Promise<UserProfile> PlayerInfo(int userId)
        {
            // The id is appended as a path segment, so user 7 becomes /api/neighbor/7.
            return Get<UserProfile>(path + "/" + userId);
        }


        public static Promise<NeighborMatching> Matching(UserModel currentUser)
        {
            var param = new WWWForm();
            param.AddField("previous_user_id", currentUser.Id);
            // The URL is written out literally but equals path plus /matching; the current user's
            // id goes as previous_user_id.
            return Get<NeighborMatching>("/api/neighbor/matching", param);
        }

        public static Promise<Data.NeighborBundle> Visit(int userId, SceneContext.Type type, bool concurrent)
        {
            var param = new WWWForm();
            param.AddField("user_id", userId);
            // Only guest visits add preview, whose value is the enum name produced by ToString.
            if (type == SceneContext.Type.Guest)
            {
                param.AddField("preview", type.ToString());
            }

            return Get<Data.NeighborBundle>(path + "/visit", param, concurrent);
        }

        /// <summary>
        /// 参拝者の神樹を伐採
        /// </summary>
        public static Promise<Unit> ChopDown(FacilityModel tree, int targetUserId)
        {
            var param = new WWWForm();
            param.AddField("user_id", targetUserId);
            param.AddField("tree_id", tree.id.Value);
            return Delete(path + "/tree_chop_down", param).AsUnit();
        }

        /// <summary>
        /// 参拝者の神樹を調合体質用に、別の方法で伐採
        /// </summary>
        public static Promise<Unit> ChopDownWithAlchemize(FacilityModel tree, int targetUserId)
        {
            var param = new WWWForm();
            param.AddField("user_id", targetUserId);
            param.AddField("tree_id", tree.id.Value);
            return Delete(path + "/tree_alchemize_chop_down", param).AsUnit();
        }
    }
}
