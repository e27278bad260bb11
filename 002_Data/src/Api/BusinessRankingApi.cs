/*
 * Fetches a page of one of two business rankings, by points or by friend support. Both methods
 * build the same optional form and differ only in the endpoint they GET.
 */
using UniRx;
using UnityEngine;
using UniPromise;

namespace Api
{
    public class BusinessRankingApi : ServerApi
    {
        static readonly string basePath = "/api/businesses";

        public static Promise<BusinessRankingModel.Page> PointRanking(int? page, int? userId)
        {
            WWWForm payload = new WWWForm();
            // A null argument adds no field, so it is left out instead of being sent empty. For
            // example, PointRanking(2, null) sends only page=2.
            if (page != null) payload.AddField("page", page.Value);
            if (userId != null) payload.AddField("user_id", userId.Value);

            // basePath has no trailing slash, so the sub-path adds its own leading "/".
            return Get<BusinessRankingModel.Page>(basePath + "/ranking", payload);
        }

        public static Promise<BusinessRankingModel.Page> SupportRanking(int? page, int? userId)
        {
            WWWForm payload = new WWWForm();
            if (page != null) payload.AddField("page", page.Value);
            if (userId != null) payload.AddField("user_id", userId.Value);

            return Get<BusinessRankingModel.Page>(basePath + "/friend_support_ranking", payload);
        }
    }
}
