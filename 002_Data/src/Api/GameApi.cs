/*
 * Handles app-level calls under /api/game and the sign-in authenticator: environment, ping, access
 * and version checks, authentication, device linking and client error reports. CheckAccess and
 * CheckVersionEndpoint call Request directly so they can supply their own error handlers and feed
 * a Deferred. Authenticate and LinkDevice both send an AuthRequest to the same sign-in URL, and
 * LinkDevice differs by its action and linking headers. ClientErrorReport gathers device details
 * as JSON and posts them with the message and trace after a short delay.
 */
using System.IO;
using System.Text;
using System;

using Newtonsoft.Json;

using UnityEngine;

using UniPromise;
using UniRx;
using Data;
using ZaldeTia;

namespace Api
{
    public class GameApi : ServerApi
    {
        private static readonly string path = "/api/game";

        public static Promise<Env> Environment()
        {
            return ServerApi.Get<Env>(path + "/environment");
        }

        public static Promise<Unit> Ping()
        {
            return ServerApi.Get(path + "/ping").AsUnit();
        }

        public static Promise<bool> CheckAccess()
        {
            // The deferred is resolved on success; on failure the error handler rejects it and
            // returns false, so the global error handler does not run.
            var d = new Deferred<bool>();
            ServerApi.Request(path + "/check_access", HTTPMethods.Get, null, (res) =>
            {
                d.Resolve(true);
            }, null, (res) => { d.Reject(new Exception(res.DataAsText)); return false; });
            return d;
        }

        public static Promise<Data.AppEnvironment> CheckVersionEndpoint(bool ignoreError = false)
        {
            var d = new Deferred<Data.AppEnvironment>();
            // Reads the first value of two response headers. client-mode gives the endpoint,
            // defaulting to release, and cdn-url gives the asset host, defaulting to
            // AssetConfig.Host. The error handler returns !ignoreError, so with ignoreError set it
            // acts like CheckAccess's handler and the global error handler does not run.
            ServerApi.Request(path + "/check_version", HTTPMethods.Post, null, (res) =>
            {
                var header = res.Headers;
                var e = new Data.AppEnvironment()
                {
                    endpoint = header.ContainsKey("client-mode") ? header["client-mode"][0] : "release",
                    assetHost = header.ContainsKey("cdn-url") ? header["cdn-url"][0] : AssetConfig.Host
                };
                d.Resolve(e);
            }, null, res => { d.Reject(new Exception(res.DataAsText)); return !ignoreError; });

            return d;
        }

        public static Promise<ApiSession> Authenticate()
        {
            var promise = new Deferred<ApiSession>();

            // On success the session goes straight to promise.Resolve, and errors go to
            // ServerApi.OnErrorGlobal.
            new AuthRequest(
                new Uri(ApiConfig.BaseUrl + "/authenticator/sign_in"),
                ApiConfig.SharedSecret,
                promise.Resolve,
                (res) => ServerApi.OnErrorGlobal(res),
                null
            ).Send();

            return promise;
        }

        public static void LinkDevice(string linkCode, string passCode, Action onSuccess, Action<string> onConflict)
        {
            var request = new AuthRequest(
                new Uri(ApiConfig.BaseUrl + "/authenticator/sign_in"),
                ApiConfig.SharedSecret,
                (session) => onSuccess(),
                (res) =>
                {
                    // A 409 Conflict goes to onConflict with the response's conflict message, but
                    // only when the caller gave onConflict. Any other error, or a 409 without
                    // onConflict, goes to the global handler.
                    if (onConflict != null && (int)res.StatusCode == 409)
                    {
                        onConflict(res.ConflictMessage());
                    }
                    else
                    {
                        ServerApi.OnErrorGlobal(res);
                    }
                },
                null
            );
            // These headers are set before Send so they go out with the sign-in request.
            request.SetHeader("X-ACTION", "link-device");
            request.SetHeader("X-LINKING-CODE", linkCode);
            request.SetHeader("X-LINKING-PASS", passCode);
            request.Send();
        }

        public static void ClientErrorReport(string errorMessage, string trace)
        {
            // The JSON is written into sb through the StringWriter, so sb.ToString() below holds
            // the finished object after WriteEndObject.
            var sb = new StringBuilder();
            var sw = new StringWriter(sb);
            var writer = new JsonTextWriter(sw);
            writer.Formatting = Formatting.Indented;
            writer.WriteStartObject();

            writer.WritePropertyName("networkReachability");
            writer.WriteValue(Application.internetReachability.ToString());

            writer.WritePropertyName("System Language");
            writer.WriteValue(Application.systemLanguage.ToString());

            writer.WritePropertyName("clientTime");
            writer.WriteValue(DateTime.Now.ToString());

            writer.WritePropertyName("gameTime");
            writer.WriteValue(DateTime.Now.ToString());

            writer.WritePropertyName("timeSinceLevelLoad");
            writer.WriteValue(Time.timeSinceLevelLoad);

            writer.WritePropertyName("operatingSystem");
            writer.WriteValue(SystemInfo.operatingSystem);

            writer.WritePropertyName("deviceModel");
            writer.WriteValue(SystemInfo.deviceModel);

            writer.WritePropertyName("deviceName");
            writer.WriteValue(SystemInfo.deviceName);

            writer.WritePropertyName("graphicsMemorySize");
            writer.WriteValue(SystemInfo.graphicsMemorySize.ToString());

            writer.WritePropertyName("systemMemorySize");
            writer.WriteValue(SystemInfo.systemMemorySize.ToString());

            writer.WritePropertyName("usedHeapSize");
            writer.WriteValue(Profiler.usedHeapSize.ToString());

            writer.WriteEndObject();

            var param = new WWWForm();
            param.AddField("message", errorMessage);
            param.AddField("trace", trace);
            param.AddField("system", sb.ToString());

            // The report is posted half a second later on a UniRx timer. ClientErrorReport
            // therefore returns at once and gives no promise back.
            Observable.Return(1).Delay(TimeSpan.FromSeconds(0.5)).Subscribe((_) =>
            {
                ServerApi.Post(path + "/client_error_report", param, true);
            });
        }
    }
}
