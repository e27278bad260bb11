/*
 * Downloads master data from a fixed path and wraps it in Model.Mst together with the caller's
 * revision, which is not sent to the server.
 */
using Data;
using UnityEngine;
using Model;
using UniPromise;
using UniRx;

namespace Api
{
    public class MstApi : ServerApi
    {
        public static string path = "/api/master_data.mpac";

        public MstApi()
        {
        }

        public static Promise<Model.Mst> Load(string revision)
        {
            return Get<Data.Mst>(path).Select(d => new Model.Mst(d, revision));
        }
    }
}
