/*
 * Sends one key and value pair to /api/log_clients as a POST, resolving to Unit so the caller only
 * learns whether the write went through.
 */
using UniPromise;
using UniRx;
using UnityEngine;

namespace Api
{
    public class LogClientApi : ServerApi
    {
        private const string path = "/api/log_clients";
        public LogClientApi()
        {
        }

        public static Promise<Unit> Create(string key, string val)
        {
            var param = new WWWForm();
            param.AddField("key", key);
            param.AddField("value", val);
            return Post(path, param).AsUnit();
        }
    }
}
