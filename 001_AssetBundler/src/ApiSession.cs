/*
 * Holds a token and its expiry, read from the JSON fields access_token and expires_at.
 * ExpiresFromNow returns seconds and is negative once the session has expired.
 */
using System;

public struct ApiSession
{
  public readonly string AccessToken;
  public readonly GameTime ExpiresAt;

  [Newtonsoft.Json.JsonConstructor]
  public ApiSession(string access_token, string expires_at)
  {
    this.AccessToken = access_token;
    this.ExpiresAt = GameTime.Parse(expires_at);
  }

  public Double ExpiresFromNow()
  {
    return (this.ExpiresAt - GameTime.Now).TotalSeconds;
  }
}
