/*
 * Adds the prefix "[caching]" to messages and sends them to Unity's console; both methods are
 * gated by isShowLog, which is set to true here.
 */
using UnityEngine;

namespace AssetBundler
{
    public class CustomCachingLog
    {
        private static bool isShowLog = true;

        public static void LogFormat(string format, params object[] args)
        {
            if (!isShowLog) return;
            Debug.LogFormat("[caching] " + format, args);
        }

        public static void Log(object message)
        {
            if (!isShowLog) return;
            Debug.Log("[caching] " + message);
        }
    }
}
