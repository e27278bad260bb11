using System;
using UnityEngine;

namespace ZaldeTia
{
    /// <summary>
    /// Writes the HTTP and socket traffic to the log: "=>" for what goes out, "<=" for what comes in.
    /// </summary>
    public static class HTTPLogger
    {
        public static void Log(string message)
        {
            Debug.Log(message);
        }

        public static void LogRequest(HTTPRequest request)
        {
            Log("=> " + request.Method + " " + request.FullUrl());
        }

        public static void LogResponse(HTTPResponse response, TimeSpan elapsed)
        {
            Log("<= " + (int)response.StatusCode + " " + response.StatusDescription + " " + response.Request.Url
                + " (" + (int)elapsed.TotalMilliseconds + "ms)");
        }
    }
}
