/*
 * Posts a login request with device-identifying headers and parses a successful reply into an
 * ApiSession. The first 401 triggers one credentials challenge and a resend. A later 401 or any
 * other error goes to onError and then onComplete.
 */
using System;

using UnityEngine;


using ZaldeTia;

public class AuthRequest : HTTPRequest
{
  private static string from = WWW.EscapeURL(SystemInfo.deviceName + "@" + SystemInfo.deviceModel);
  private static string version = AppConfig.Version;
  private static string userAgent = ApiConfig.UserAgent;

  public AuthRequest(Uri url, string sharedSecret, Action < ApiSession > onSuccess, Action < AuthResponse > onError = null, Action < HTTPResponse > onComplete = null) : base(url, HTTPMethods.Post)
  {
    bhRequest.Priority = 100;

    SetHeader("Accept", "application/json");
    SetHeader("App-Version", version);
    SetHeader("From", from);
    SetHeader("User-Agent", userAgent);
    SetHeader("X-Vendor-Id", BundleInfo.Udid);
    SetHeader("Content-Length", "0");

    // onComplete is called from inside both handlers instead of being set as the request's own
    // onComplete. It is not called on the challenge path.
    this.onSuccess = res => 
    {
      var session = Newtonsoft.Json.JsonConvert.DeserializeObject < ApiSession >(res.DataAsText);
      onSuccess(session);

      if (onComplete != null) {
        onComplete(res);
      }
    };

    // Captured by the error handler, so only the first 401 starts a challenge and later ones fall
    // through to onError.
    var isChallenging = false;
    this.onError = _res => 
    {
      var res = new AuthResponse(_res);

      if (res.StatusCode == HTTPStatusCodes.Unauthorized && !isChallenging) {
        res.Challenge(sharedSecret);
        isChallenging = true;
        return;
      }

      if (onError != null) {
        onError(res);
      }

      if (onComplete != null) {
        onComplete(res);
      }
    };
  }
}
