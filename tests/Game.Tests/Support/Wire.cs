using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

/// <summary>
/// Answers the paths under /rules/infrastructure/wire/ in the test itself, beside the server stand-in on its
/// port, noting the Request-Id each request carried; the n-th answer (from 0) has the status Answer gives and
/// the body {"n": n}, with an ETag so that the client may ask again conditionally; status 0: the answer is lost on
/// the way (never sent).
/// </summary>
internal sealed class Wire : IDisposable
{
	public const string Path = "/rules/infrastructure/wire/";
	readonly HttpListener listener = new HttpListener();
	public readonly List<string> RequestIds = new List<string>();
	public Func<int, int> Answer = n => 200;

	public Wire()
	{
		listener.Prefixes.Add("http://localhost:3000" + Path);
		listener.Start();
		listener.BeginGetContext(OnContext, null);
	}

	void OnContext(IAsyncResult ar)
	{
		HttpListenerContext context;
		try {
			context = listener.EndGetContext(ar);
			listener.BeginGetContext(OnContext, null);
		} catch (Exception) {
			return;
		}
		int n;
		lock (RequestIds) {
			n = RequestIds.Count;
			RequestIds.Add(context.Request.Headers["Request-Id"]);
		}
		try {
			var status = Answer(n);
			if (status == 0)
				return;
			context.Response.StatusCode = status;
			context.Response.AddHeader("ETag", "\"" + n + "\"");
			if (status != 304) {
				var body = Encoding.UTF8.GetBytes("{\"n\":" + n + "}");
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write(body, 0, body.Length);
			}
			context.Response.Close();
		} catch (Exception) {
		}
	}

	public void Dispose()
	{
		listener.Close();
	}
}
