/*
 * Fetches a user's family tree by sending user_id in a GET to /api/avatars/family_tree and parsing
 * the reply as a FamilyTreeModel.
 */
using UnityEngine;
using UniPromise;

namespace Api
{
    public class FamilyTreeApi : ServerApi
    {
        private static readonly string path = "/api/avatars/family_tree";

        public static Promise<FamilyTreeModel> Index(int userId)
        {
            var param = new WWWForm();
            param.AddField("user_id", userId);
            return ServerApi.Get<FamilyTreeModel>(path, param);
        }
    }
}
