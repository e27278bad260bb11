/*
 * Sends API calls to the configured base URL and exposes them as callbacks or promises. A call
 * goes out at once when it is concurrent and otherwise waits its turn in a shared queue. Error
 * responses take one of three routes. Unauthorized or authentication-timeout responses are parked
 * while a single sign-in runs, then retried with the new token. Queued connection timeouts go to
 * the global timeout callback. Everything else goes to the caller's onError and then the global
 * error callback. Typed results are deserialized from MsgPack or JSON and may come from a static
 * cache. All state is static, so Initialize must run before any error arrives.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using ZaldeTia;
using UniRx;
using UniPromise;

public class ServerApi {
  /// <summary>
  /// Both global callbacks are invoked without null checks, so Initialize must set them before any
  /// error or timeout arrives.
  /// </summary>
  protected static Action<HTTPErrorResponse> OnErrorGlobal;
  protected static Action<HTTPErrorResponse> OnTimeoutGlobal;
  /// <summary>
  /// Attached to every request built in Request and replaced after each successful sign-in.
  /// </summary>
  private static string accessToken;
  private static ApiResponseCacher cache = new ApiResponseCacher();
  private static ApiRequestQueue requestQueue = new ApiRequestQueue();
  /// <summary>
  /// When true, every request skips the queue, and as a result none gets a Request-Id header.
  /// </summary>
  public static bool ForceConcurrent = false;
  /// <summary>
  /// Set while a sign-in is in flight, so that many failing requests start only one; those requests
  /// wait in authPendingRequestQueue meanwhile.
  /// </summary>
  private static bool isAuthenticating = false;
  private static List<ApiRequest> authPendingRequestQueue = new List<ApiRequest>();

  public static void Initialize(Action<HTTPErrorResponse> OnError, Action<HTTPErrorResponse> OnTimeout) {
    ServerApi.OnErrorGlobal = OnError;
    ServerApi.OnTimeoutGlobal = OnTimeout;
  }

  public static void SetAccessToken(ApiSession session) {
    ServerApi.accessToken = session.AccessToken;
  }

  /// <summary>
  /// Resets all shared state, dropping cached responses and any requests waiting in the queue or on
  /// sign-in.
  /// </summary>
  public static void Clear() {
    ForceConcurrent = false;
    cache.Clear();
    requestQueue.Clear();
    isAuthenticating = false;
    authPendingRequestQueue.Clear();
  }

  /// <summary>
  /// Drops the queued requests alone: a request that HTTPConnectionPool.ClearConnections disposed never completes, so
  /// the requests queued after it would never be sent.
  /// </summary>
  public static void ClearQueue() {
    requestQueue.Clear();
  }

  /// <summary>
  /// Joins identifiers with slashes, e.g. ("users", 5, "items") gives "users/5/items"; no leading
  /// slash is added.
  /// </summary>
  protected static String MakePath(params object[] identifiers) {
    return string.Join("/", identifiers.Select(i => i.ToString()).ToArray());
  }


  /* HTTP Request Helpers
   * -------------------------------- */
  protected static Promise<HTTPResponse> Get(string path, WWWForm param = null, bool concurrent = false) {
    return RequestAsPromise(path, HTTPMethods.Get, param: param, concurrent: concurrent);
  }
  protected static Promise<T> Get<T>(string path, WWWForm param = null, bool concurrent = false) {
    return RequestAsPromise<T>(path, HTTPMethods.Get, param: param, concurrent: concurrent);
  }

  protected static Promise<HTTPResponse> Head(string path, WWWForm param = null, bool concurrent = false) {
    return RequestAsPromise(path, HTTPMethods.Head, param: param, concurrent: concurrent);
  }

  protected static Promise<HTTPResponse> Post(string path, WWWForm param = null, bool concurrent = false) {
    return RequestAsPromise(path, HTTPMethods.Post, param: param, concurrent: concurrent);
  }
  protected static Promise<T> Post<T>(string path, WWWForm param = null, bool concurrent = false) {
    return RequestAsPromise<T>(path, HTTPMethods.Post, param: param, concurrent: concurrent);
  }

  protected static Promise<HTTPResponse> Patch(string path, WWWForm param = null, bool concurrent = false) {
    return RequestAsPromise(path, HTTPMethods.Patch, param: param, concurrent: concurrent);
  }
  protected static Promise<T> Patch<T>(string path, WWWForm param = null, bool concurrent = false) {
    return RequestAsPromise<T>(path, HTTPMethods.Patch, param: param, concurrent: concurrent);
  }

  protected static Promise<HTTPResponse> Put(string path, WWWForm param = null, bool concurrent = false) {
    return RequestAsPromise(path, HTTPMethods.Put, param: param, concurrent: concurrent);
  }
  protected static Promise<T> Put<T>(string path, WWWForm param = null, bool concurrent = false) {
    return RequestAsPromise<T>(path, HTTPMethods.Put, param: param, concurrent: concurrent);
  }

  protected static Promise<HTTPResponse> Delete(string path, WWWForm param = null, bool concurrent = false) {
    return RequestAsPromise(path, HTTPMethods.Delete, param: param, concurrent: concurrent);
  }
  protected static Promise<T> Delete<T>(string path, WWWForm param = null, bool concurrent = false) {
    return RequestAsPromise<T>(path, HTTPMethods.Delete, param: param, concurrent: concurrent);
  }

  /// <summary>
  /// Parsing runs after the raw request resolves, so T comes either from the cache or from
  /// deserialization.
  /// </summary>
  private static Promise<T> RequestAsPromise<T>
    (string path, HTTPMethods method, WWWForm param = null, bool concurrent = false) {
      return RequestAsPromise(path, method, param, concurrent)
        .Then<T>(res => ParseResponseAsPromise<T>(res));
  }

  private static Promise<HTTPResponse> RequestAsPromise
    (string path, HTTPMethods method = HTTPMethods.Get, WWWForm param = null, bool concurrent = false) {
      var deferred = new Deferred<HTTPResponse>();
      // Requests sent for re-authentication or reported as a queued timeout never reach this
      // onError, so their promise stays pending. Returning true here also fires the global error
      // callback.
      var req = Request(path, method, param:param,
        onSuccess: res => deferred.Resolve(res),
        onConflict: msg => deferred.Reject(new ServerConflict(msg)),
        onError: (res) => { deferred.Reject(new Exception(res.DataAsText)); return true; },
        concurrent: concurrent
      );
      return deferred;
  }

  protected static ApiRequest Request<T>
    (string path, HTTPMethods method,
    WWWForm param = null,
    Action<T> onSuccess = null,
    Action<string> onConflict = null,
    Func<HTTPErrorResponse, bool> onError = null,
    bool concurrent = false)
  {
    // Wraps onSuccess so the raw response is parsed into T before the caller sees it.
    return Request(path, method, param, res => ParseResponse(res, onSuccess), onConflict, onError, concurrent);
  }

  public static ApiRequest Request
    (string path, HTTPMethods method = HTTPMethods.Get,
    WWWForm param = null,
    Action<HTTPResponse> onSuccess = null,
    Action<string> onConflict = null,
    Func<HTTPErrorResponse, bool> onError = null,
    bool concurrent = false)
  {
    concurrent = ForceConcurrent ? true : concurrent;
    var request = new ApiRequest(accessToken, new Uri(ApiConfig.BaseUrl + path), method, param,
      onSuccess, onConflict, (ares) => {
          if (ShouldAuthenticate(ares)) {
            ReauthenticateAndRetry(ares);
          } else if (ShouldTriggerTimeoutGlobal(ares)) {
            OnTimeoutGlobal(ares);
          } else {
            OnErrorWithGlobal(ares, onError);
          }
        },
      (ares) => {
        if (!ShouldAuthenticate(ares) && !ShouldTriggerTimeoutGlobal(ares)) {
          requestQueue.DequeueAndSendNext();
        }
      });

    // Only queued requests other than GET or HEAD, on their first attempt, get a Request-Id.
    if (ShouldGenerateRequestId(request, concurrent)) {
      request.SetHeader("Request-Id", GenerateRequestId());
    }

    if (concurrent) {
      request.Send();
    } else {
      requestQueue.Enqueue(request);
    }

    return request;
  }

  /* Response Parser Helpers
   * -------------------------------- */
  private static Promise<T> ParseResponseAsPromise<T>(HTTPResponse res) {
    var deferred = new Deferred<T>();
    ParseResponse<T>(res, deferred.Resolve);
    return deferred;
  }

  private static void ParseResponse<T>(HTTPResponse res, Action<T> onSuccess) {
    // A cached value is used only when there is a callback; with no callback the body is still
    // deserialized and cached.
    if (cache.Exists(res) && onSuccess != null) {
      onSuccess(cache.Find<T>(res));
    } else {
      DeserializeData<T>(res, (obj) => {
        if (onSuccess != null) onSuccess(obj);
        // Caching happens after the callback, so an exception thrown by onSuccess skips it.
        cache.AddIfAble(res, obj);
      });
    }
  }

  private static void DeserializeData<T>(HTTPResponse res, Action<T> onComplete) {
    // Deserialization failures are rethrown with the request URL and, unless the body is MsgPack,
    // the body decoded as UTF-8 text.
    Action<Exception> onError = e => {
      var msg = e.Message;
      msg += " === " + res.Request.Url;
      if (res.MimeType != MimeTypes.MsgPack) {
        msg += " === " + Encoding.UTF8.GetString(res.Data);
      }
      throw new Exception(msg);
    };

    // MsgPack is chosen only on an exact MIME match; every other type is read as JSON.
    switch (res.MimeType) {
      case MimeTypes.MsgPack:
        MsgPackDeserializer.Deserialize<T>(res.Data, onComplete, onError, false);
        break;
      default:
        JsonStreamDeserializer.Deserialize<T>(res.Data, onComplete, onError, false);
        break;
    }
  }


  /* Response Filter Helpers
   * -------------------------------- */
  private static bool ShouldTriggerTimeoutGlobal(HTTPResponse res) {
    // Only timeouts on requests the queue still holds go global; concurrent requests fall through
    // to normal error handling.
    return res.StatusCode == HTTPStatusCodes.ConnectionTimeout && requestQueue.Exists(res.Request);
  }

  private static bool ShouldAuthenticate(HTTPResponse res) {
    // Re-authentication is attempted only while the request's TimeoutCount is under 1.
    return (
      res.Request.TimeoutCount < 1
      &&
      (
        res.StatusCode == HTTPStatusCodes.Unauthorized
        ||
        res.StatusCode == HTTPStatusCodes.AuthenticationTimeout
      )
    );
  }

  private static void ReauthenticateAndRetry(HTTPErrorResponse res) {
    // Every failing request is parked, but only the first one starts a sign-in.
    authPendingRequestQueue.Add(res.Request as ApiRequest);
    if (!isAuthenticating) Authenticate();
  }

  private static void Authenticate() {
    isAuthenticating = true;
    var request = new AuthRequest(
      new Uri(ApiConfig.BaseUrl + "/authenticator/sign_in"), ApiConfig.SharedSecret,
      (session) => {
        SetAccessToken(session);
        isAuthenticating = false;
        // On success the parked requests are resent with the new token. On failure they stay
        // parked until a later sign-in succeeds.
        authPendingRequestQueue.ForEach(req => req.RetryWithNewAccessToken(accessToken, null));
        authPendingRequestQueue.Clear();
      },
      res => {
        isAuthenticating = false;
        OnErrorGlobal((HTTPErrorResponse)res);
      },
      null
    );
    request.Send();
  }

  private static void OnErrorWithGlobal(HTTPErrorResponse res, Func<HTTPErrorResponse, bool> onError) {
    // Defaults to true, so a missing onError always reaches the global handler; an onError that
    // returns false suppresses it.
    var shouldTriggerGlobalError = true;

    if (onError != null) {
      shouldTriggerGlobalError = onError(res);
    }

    if (shouldTriggerGlobalError) {
      OnErrorGlobal(res);
    }
  }

  private static bool ShouldGenerateRequestId(ApiRequest req, bool concurrent) {
    if (req.Method == HTTPMethods.Get || req.Method == HTTPMethods.Head) return false;
    return !concurrent && req.TimeoutCount == 0;
  }

  /// <summary>
  /// A GUID's 16 bytes encode to 24 Base64 characters ending in "==". Removing that padding leaves
  /// a 22-character id.
  /// </summary>
  private static string GenerateRequestId() {
    // GUID from UUIDv4
    // - http://msdn.microsoft.com/en-us/library/system.guid.newguid.aspx
    return System.Convert.ToBase64String(Guid.NewGuid().ToByteArray()).Replace("==", string.Empty);
  }
}
