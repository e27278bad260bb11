/*
 * Fetches one page of helper lists from two sibling endpoints, my_helpers and friend_helpers. Each
 * call sends the page number in a form through the inherited Get and parses the reply as a
 * BusinessHelperModel.
 */
using UnityEngine;
using UniRx;
using UniPromise;

namespace Api
{
    public class BusinessHelperApi : ServerApi
    {
        static readonly string basePath = "/api/businesses/";

        // GET /api/businesses/my_helpers
        public static Promise<BusinessHelperModel> MyHelper(int page)
        {
            WWWForm payload = new WWWForm();
            payload.AddField("page", page);

            // basePath already ends in a slash, so plain concatenation yields
            // "/api/businesses/my_helpers".
            return Get<BusinessHelperModel>(basePath + "my_helpers", payload);
        }

        // GET /api/businesses/friend_helpers
        public static Promise<BusinessHelperModel> FriendHelper(int page)
        {
            WWWForm payload = new WWWForm();
            payload.AddField("page", page);

            return Get<BusinessHelperModel>(basePath + "friend_helpers", payload);
        }
    }
}
