/*
 * Wraps an error response and parses its body as JSON into a message and a trace. If parsing
 * throws, the parser's exception text fills those fields instead. A null body leaves both fields
 * null.
 */
using System;

using UnityEngine;

using BestHTTP;
using Newtonsoft.Json;

public class ApiErrorResponse : ZaldeTia.HTTPErrorResponse
{
  public struct Info
  {
    public string message;
    public string trace;
  }

  private Info info;

  public ApiErrorResponse(ZaldeTia.HTTPErrorResponse res) : base(res)
  {
    if (res.DataAsText != null) {
      try {
        info = JsonConvert.DeserializeObject < Info >(res.DataAsText);
      } catch (Exception ex) {
        info = new Info() 
        {
          message = ex.Message,
          trace = ex.StackTrace
        };
      }
    } else {
      info = new Info();
    }
  }

  public string Message
  {
    get {
      return info.message;
    }
  }

  public string StackTrace
  {
    get {
      return info.trace;
    }
  }
}
