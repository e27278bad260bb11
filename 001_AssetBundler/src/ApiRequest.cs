/*
 * Builds authenticated API calls. Each request carries time, language, version and user-agent
 * headers, plus a token header when a token is given. Write methods with a body also carry a keyed
 * HMAC-MD5 signature in Content-MD5. Errors go through one handler: it may schedule a single retry
 * on a Locked status, pass a Conflict message to onConflict, or forward the ApiErrorResponse to
 * onError. RetryWithNewAccessToken swaps the token and resends through Retry, which recomputes the
 * signature because the token is part of the signed text.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;

using UnityEngine;


using ZaldeTia;

public class ApiRequest : HTTPRequest
{
  /// <summary>
  /// Computed once, when the class is first initialized, from the device language, and shared by
  /// every request.
  /// </summary>
  private static string language = FindLanguageCode ();
  private static string version = AppConfig.Version;
  private static string userAgent = ApiConfig.UserAgent;
  /// <summary>
  /// With a limit of 1, ShouldAutoRetry allows one automatic retry: retryCount becomes 1 after the
  /// first Retry and blocks any further one.
  /// </summary>
  private static int maxRetries = 1;

  private string accessToken;
  private int retryCount;

  public ApiRequest(string accessToken, 
                    Uri url, 
                    HTTPMethods method = HTTPMethods.Get,
                    WWWForm form = null,
                    Action < HTTPResponse > onSuccess = null,
                    Action < string > onConflict = null,
                    Action < HTTPErrorResponse > onError = null,
                    Action < HTTPResponse > onComplete = null) : base(url, method, form) 
  {
    this.accessToken = accessToken;

    // An RFC 1123 timestamp in UTC, taken at construction; Retry does not refresh it.
    SetHeader("Accept-DateTime", GameTime.Now.ToUniversalTime().ToString("R"));
    SetHeader("Accept-Language", language);
    SetHeader("App-Version", version);
    SetHeader("User-Agent", userAgent);

    if (!string.IsNullOrEmpty(accessToken)) {
        SetHeader("Authorization", "Token token=\"" + accessToken + "\"");
    }

    if (ShouldUseContentMD5()) {
        SetHeader ("Content-MD5", GenerateContentMD5 ());
    }

    this.onSuccess = onSuccess;
    // The retry check runs first, so a qualifying Locked response never reaches onConflict or
    // onError. A Conflict with no onConflict falls through to onError.
    this.onError = (_res) =>
    {
      var res = new ApiErrorResponse(_res);
      
      if (ShouldAutoRetry(res)) {
        res.ScheduleRetry(TimeSpan.FromSeconds(0.3));
      } else if (onConflict != null && res.StatusCode == HTTPStatusCodes.Conflict) {
        onConflict(res.Message);
      } else if (onError != null) {
        onError(res);
      }
    };

    this.onComplete = onComplete;
  }

  private bool ShouldUseContentMD5()
  {
    // With no form or an empty body there is nothing to sign, so the header is left out for every
    // method.
    if (this.Form == null || this.Form.data.Length < 1) {
      return false;
    }

    if (this.Method.Equals(HTTPMethods.Post) || 
        this.Method.Equals(HTTPMethods.Patch) || 
        this.Method.Equals(HTTPMethods.Put) || 
        this.Method.Equals(HTTPMethods.Delete)) {
      return true;
    } else {
      return false;
    }
  }

  private string GenerateContentMD5()
  {
    // The signed text is the URL path, then the body decoded as UTF-8, then the token. For
    // example, path /a, body x=1 and token t give /ax=1t. A null token appends nothing.
    var builder = new StringBuilder();
    builder.Append(this.Url.AbsolutePath);
    builder.Append(Encoding.UTF8.GetString(this.Form.data));
    builder.Append(this.accessToken);

    var bytes = Encoding.UTF8.GetBytes(builder.ToString());

    // HMAC-MD5 keyed with the UTF-8 bytes of ApiConfig.SharedSecret yields 16 bytes. The loop
    // writes each byte as two lowercase hex digits and keeps a leading zero, giving 32 digits, so
    // the final PadLeft(32) leaves the string as it is.
    var md5 = new HMACMD5(Encoding.UTF8.GetBytes(ApiConfig.SharedSecret));
    var hashBytes = md5.ComputeHash(bytes);

    var hex = new StringBuilder();
    for (int i = 0;i < hashBytes.Length;i++) {
      hex.Append(Convert.ToString(hashBytes[i], 16).PadLeft(2, '0'));
    }

    return hex.ToString().PadLeft(32, '0');
  }

  /// <summary>
  /// Retries only a request that has a token, has not used up its retry, and failed with a Locked
  /// status rather than by timing out.
  /// </summary>
  private bool ShouldAutoRetry(HTTPErrorResponse res)
  {
    if (string.IsNullOrEmpty(this.accessToken)) {
      return false;
    }

    if (retryCount >= maxRetries) {
      return false;
    }

    if (res.TimedOut) {
      return false;
    }

    return res.StatusCode == HTTPStatusCodes.Locked;
  }

  internal void RetryWithNewAccessToken(string accessToken, Action < HTTPResponse > onComplete = null)
  {
    this.accessToken = accessToken;
    SetHeader("Authorization", "Token token=\"" + accessToken + "\"");
    Retry(onComplete);
  }

  /// <summary>
  /// The signature is rebuilt before resending because RetryWithNewAccessToken may have just
  /// changed the token. The count rises only after base.Retry returns.
  /// </summary>
  internal override void Retry(Action < HTTPResponse > onComplete = null)
  {
    if (ShouldUseContentMD5()) {
      SetHeader("Content-MD5", GenerateContentMD5());
    }

    base.Retry(onComplete);
    retryCount += 1;
  }

  private static string FindLanguageCode()
  {
    string code;
    // Maps Unity's system language to a two-letter code for Accept-Language. Any language not
    // listed falls back to en.
    switch (Application.systemLanguage) {
    case SystemLanguage.Afrikaans:
      code = "af";
      break;
    case SystemLanguage.Arabic:
      code = "ar";
      break;
    case SystemLanguage.Basque:
      code = "eu";
      break;
    case SystemLanguage.Belarusian:
      code = "be";
      break;
    case SystemLanguage.Bulgarian:
      code = "bg";
      break;
    case SystemLanguage.Catalan:
      code = "ca";
      break;
    case SystemLanguage.Chinese:
      code = "zh";
      break;
    case SystemLanguage.Czech:
      code = "cs";
      break;
    case SystemLanguage.Danish:
      code = "da";
      break;
    case SystemLanguage.Dutch:
      code = "nl";
      break;
    case SystemLanguage.English:
      code = "en";
      break;  
    case SystemLanguage.Estonian:
      code = "et";
      break;
    case SystemLanguage.Faroese:
      code = "fo";
      break;
    case SystemLanguage.Finnish:
      code = "fi";
      break;
    case SystemLanguage.French:
      code = "fr";
      break;
    case SystemLanguage.German:
      code = "de";
      break;
    case SystemLanguage.Greek:
      code = "el";
      break;
    case SystemLanguage.Hebrew:
      code = "he";
      break;
    case SystemLanguage.Hungarian:
      code = "hu";
      break;
    case SystemLanguage.Icelandic:
      code = "is";
      break;
    case SystemLanguage.Indonesian:
      code = "id";
      break;
    case SystemLanguage.Italian:
      code = "it";
      break;
    case SystemLanguage.Japanese:
      code = "ja";
      break;
    case SystemLanguage.Korean:
      code = "ko";
      break;
      case SystemLanguage.Latvian:
      code = "lv";
      break;
    case SystemLanguage.Lithuanian:
      code = "lt";
      break;
    case SystemLanguage.Norwegian:
      code = "no";
      break;
    case SystemLanguage.Polish:
      code = "pl";
      break;
    case SystemLanguage.Portuguese:
      code = "pt";
      break;
    case SystemLanguage.Romanian:
      code = "ro";
      break;
    case SystemLanguage.Russian:
      code = "ru";
      break;
    case SystemLanguage.SerboCroatian:
      code = "hr";
      break;
    case SystemLanguage.Slovak:
      code = "sk";
      break;
    case SystemLanguage.Slovenian:
      code = "sl";
      break;
    case SystemLanguage.Spanish:
      code = "es";
      break;
    case SystemLanguage.Swedish:
      code = "sv";
      break;
    case SystemLanguage.Thai:
      code = "th";
      break;
    case SystemLanguage.Turkish:
      code = "tr";
      break;
    case SystemLanguage.Ukrainian:
      code = "uk";
      break;
    case SystemLanguage.Vietnamese:
      code = "vi";
      break;
    default:
      code = "en";
      break;
    }

    return code;
  }
}
