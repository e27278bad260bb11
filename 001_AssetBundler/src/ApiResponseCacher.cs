/*
 * Stores deserialized results of form-less GET responses, keyed by the full request URL. A stored
 * result is handed back only when a later response for that URL is 304 Not Modified; otherwise
 * Find returns default(T).
 */
using System.Collections.Generic;

using UnityEngine;


using ZaldeTia;

public class ApiResponseCacher
{
  private Dictionary < string, object > stash;

  internal ApiResponseCacher()
  {
    this.stash = new Dictionary < string, object >();
  }

  internal T Find < T >(HTTPResponse res)
  {
    if (!this.Exists(res)) {
      return default(T);
    }

    // The cast throws InvalidCastException if the object stored under this URL is not a T.
    return (T)this.stash[res.Request.Url.ToString()];
  }

  internal bool AddIfAble(HTTPResponse res, object obj)
  {
    if (!this.Cachable(res)) {
      return false;
    }

    this.stash[res.Request.Url.ToString()] = obj;

    return true;
  }

  internal bool Exists(HTTPResponse res)
  {
    return res.Request.Method == HTTPMethods.Get && res.Request.Form == null && res.StatusCode == HTTPStatusCodes.NotModified && this.stash.ContainsKey(res.Request.Url.ToString());
  }

  internal bool Cachable(HTTPResponse res)
  {
    // Only successful form-less GETs that did not disable caching qualify. A later add for the
    // same URL replaces the earlier object.
    return res.Request.Method == HTTPMethods.Get && res.Request.Form == null && !(res is HTTPErrorResponse) && !res.Request.bhRequest.DisableCache;
  }

  internal void Clear()
  {
    this.stash.Clear();
  }
}
