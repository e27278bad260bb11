/*
 * Lists removed obstacles and removes one by its master id. Remove and AlchemizeRemove build the
 * same mst_obstacle_id form and differ only in the sub-path they pass to the Delete helper. Both
 * resolve to the server's RemovedObstacle record.
 */
using System.Collections.Generic;

using UnityEngine;
using UniRx;
using UniPromise;

namespace Api
{
    public class ObstacleApi : ServerApi
    {
        /// <summary>
        /// This base path is shared by all three calls, and Removeds fetches it with no sub-path.
        /// </summary>
        static string path = "/api/obstacles";

        /// <summary>
        /// 撤去済みのお邪魔モンスター一覧を取得します
        /// </summary>
        public static Promise<List<Data.RemovedObstacle>> Removeds()
        {
            return Get<List<Data.RemovedObstacle>>(path);
        }

        /// <summary>
        /// お邪魔モンスターを撤去します
        /// </summary>
        public static Promise<Data.RemovedObstacle> Remove(Model.MstObstacle mst)
        {
            var param = new WWWForm();
            param.AddField("mst_obstacle_id", mst.Id);
            return Delete<Data.RemovedObstacle>(path + "/remove", param);
        }

        /// <summary>
        /// お邪魔モンスターを錬成撤去します
        /// </summary>
        public static Promise<Data.RemovedObstacle> AlchemizeRemove(Model.MstObstacle mst)
        {
            var param = new WWWForm();
            param.AddField("mst_obstacle_id", mst.Id);
            return Delete<Data.RemovedObstacle>(path + "/alchemize_remove", param);
        }
    }
}
