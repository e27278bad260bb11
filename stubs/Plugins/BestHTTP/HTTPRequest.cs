// Stands in for BestHTTP's HTTPRequest: a real request over HttpClient (method, headers, form fields, credentials, cache, timeout); its callback runs on the engine's frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.Authentication;
using BestHTTP.Caching;
using UnityEngine;

namespace BestHTTP
{
	public class HTTPRequest : IDisposable
	{
		readonly Uri uri;
		readonly HTTPMethods methodType;
		readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
		byte[] formData;
		string formContentType;
		CancellationTokenSource cancellation;
		int generation;
		bool aborted;

		public HTTPRequest(Uri uri, HTTPMethods methodType)
		{
			this.uri = uri;
			this.methodType = methodType;
			Timeout = HTTPManager.RequestTimeout;
			State = HTTPRequestStates.Initial;
		}

		public OnRequestFinishedDelegate Callback { get; set; }

		public OnDownloadProgressDelegate OnProgress { get; set; }

		// Off: a request that fails to reach the server is sent once more.
		public bool DisableRetry { get; set; }

		public bool DisableCache { get; set; }

		/// <summary>
		/// Priority is stored but never read in this stub; BestHTTP sends queued requests with a
		/// higher value first.
		/// </summary>
		public int Priority { get; set; }

		public Credentials Credentials { get; set; }

		public TimeSpan Timeout { get; set; }

		public Exception Exception { get; private set; }

		public HTTPRequestStates State { get; private set; }

		public void SetHeader(string name, string value)
		{
			headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
			headers.Add(new KeyValuePair<string, string>(name, value));
		}

		/// <summary>
		/// The content type is always url-encoded in this stub, even when the form holds binary
		/// fields; Unity's WWWForm sends those as multipart and names that type in its headers.
		/// </summary>
		public void SetFields(WWWForm wwwForm)
		{
			formData = wwwForm.data;
			formContentType = "application/x-www-form-urlencoded";
		}

		public HTTPRequest Send()
		{
			HTTPManager.CheckDelegator();
			var gen = Interlocked.Increment(ref generation);
			var cts = new CancellationTokenSource();
			var previous = Interlocked.Exchange(ref cancellation, cts);
			if (previous != null)
			{
				previous.Cancel();
			}
			aborted = false;
			Exception = null;
			State = HTTPRequestStates.Queued;
			Task.Run(() => Process(gen, cts.Token));
			return this;
		}

		public void Abort()
		{
			aborted = true;
			var cts = cancellation;
			if (cts != null)
			{
				cts.Cancel();
			}
		}

		// Stops what is in flight; its callback still runs, as for Abort.
		public void Dispose()
		{
			var cts = Interlocked.Exchange(ref cancellation, null);
			if (cts != null)
			{
				aborted = true;
				cts.Cancel();
			}
		}

		async Task Process(int gen, CancellationToken token)
		{
			HTTPResponse response = null;
			Exception error = null;
			var state = HTTPRequestStates.Finished;
			var slots = HTTPManager.ConnectionsTo(uri);
			bool entered = false;
			try
			{
				await slots.WaitAsync(token).ConfigureAwait(false);
				entered = true;
				if (gen == generation)
				{
					State = HTTPRequestStates.Processing;
				}
				for (int attempt = 0; ; attempt++)
				{
					try
					{
						response = await SendOnce(gen, token).ConfigureAwait(false);
						break;
					}
					catch (HttpRequestException) when (!DisableRetry && attempt == 0 && !token.IsCancellationRequested)
					{
					}
				}
			}
			catch (OperationCanceledException) when (aborted || token.IsCancellationRequested)
			{
				state = HTTPRequestStates.Aborted;
			}
			catch (OperationCanceledException e)
			{
				state = HTTPRequestStates.TimedOut;
				error = e;
			}
			catch (Exception e)
			{
				state = HTTPRequestStates.Error;
				error = e;
				HTTPManager.Log(BestHTTP.Logger.Loglevels.Exception, "HTTPRequest", methodType + " " + uri + ": " + e.Message);
			}
			finally
			{
				if (entered)
				{
					slots.Release();
				}
			}

			HTTPManager.EnqueueCallback(() =>
			{
				// A request sent again meanwhile reports only its newest answer.
				if (gen != generation)
				{
					return;
				}
				State = aborted ? HTTPRequestStates.Aborted : state;
				Exception = error;
				var callback = Callback;
				if (callback != null)
				{
					callback(this, State == HTTPRequestStates.Finished ? response : null);
				}
			});
		}

		async Task<HTTPResponse> SendOnce(int gen, CancellationToken token)
		{
			using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(token))
			using (var message = BuildMessage())
			{
				timeout.CancelAfter(Timeout);
				var cached = DisableCache || methodType != HTTPMethods.Get ? null : HTTPCacheService.Load(uri);
				if (cached != null)
				{
					cached.AddConditions(message);
				}
				using (var answer = await HTTPManager.Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, timeout.Token).ConfigureAwait(false))
				{
					var responseHeaders = new Dictionary<string, List<string>>();
					foreach (var h in answer.Headers.Concat(answer.Content.Headers))
					{
						List<string> values;
						var key = h.Key.ToLowerInvariant();
						if (!responseHeaders.TryGetValue(key, out values))
						{
							responseHeaders.Add(key, values = new List<string>());
						}
						values.AddRange(h.Value);
					}
					var data = await ReadBody(answer, gen, timeout.Token).ConfigureAwait(false);
					var response = new HTTPResponse((int)answer.StatusCode, answer.ReasonPhrase, responseHeaders, data);

					var challenge = response.GetFirstHeaderValue("www-authenticate");
					if (response.StatusCode == 401 && challenge != null)
					{
						HTTPManager.SetChallenge(uri, challenge);
					}
					if (!DisableCache && methodType == HTTPMethods.Get)
					{
						if (response.StatusCode == 304 && cached != null)
						{
							response.Data = cached.Body;
						}
						else if (response.StatusCode >= 200 && response.StatusCode < 300)
						{
							HTTPCacheService.Store(uri, response);
						}
					}
					return response;
				}
			}
		}

		async Task<byte[]> ReadBody(HttpResponseMessage answer, int gen, CancellationToken token)
		{
			long length = answer.Content.Headers.ContentLength ?? 0;
			using (var stream = await answer.Content.ReadAsStreamAsync().ConfigureAwait(false))
			using (var ms = new MemoryStream())
			{
				var buffer = new byte[16 * 1024];
				int read;
				while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false)) > 0)
				{
					ms.Write(buffer, 0, read);
					var downloaded = ms.Length;
					var progress = OnProgress;
					if (progress != null)
					{
						HTTPManager.EnqueueCallback(() =>
						{
							if (gen == generation)
							{
								progress(this, downloaded, length);
							}
						});
					}
				}
				return ms.ToArray();
			}
		}

		HttpRequestMessage BuildMessage()
		{
			var message = new HttpRequestMessage(new HttpMethod(methodType.ToString().ToUpperInvariant()), HTTPManager.Route(uri));
			message.Headers.ConnectionClose = !HTTPManager.KeepAliveDefaultValue;
			if (methodType != HTTPMethods.Get && methodType != HTTPMethods.Head)
			{
				message.Content = new ByteArrayContent(formData ?? new byte[0]);
				if (formContentType != null)
				{
					message.Content.Headers.TryAddWithoutValidation("Content-Type", formContentType);
				}
			}
			else if (formData != null && formData.Length > 0)
			{
				// BestHTTP sends a GET's form fields as its body, which HttpClient refuses: they go in the query instead.
				var query = new UriBuilder(message.RequestUri);
				query.Query = (query.Query.Length > 1 ? query.Query.Substring(1) + "&" : "") + Encoding.UTF8.GetString(formData);
				message.RequestUri = query.Uri;
			}
			foreach (var h in headers)
			{
				// The length is the body's own; a Content-Type set here replaces the form's.
				if (string.Equals(h.Key, "Content-Length", StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
				{
					message.Content.Headers.Remove(h.Key);
					message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			}
			if (Credentials != null)
			{
				message.Headers.Remove("Authorization");
				message.Headers.TryAddWithoutValidation("Authorization", Authorization(message.Method.Method));
			}
			return message;
		}

		/// <summary>
		/// A 401 goes straight to the callback in this stub, and only the next Send answers the
		/// stored challenge; BestHTTP sends the request again by itself with an answer to the new
		/// challenge.
		/// </summary>
		string Authorization(string method)
		{
			var challenge = HTTPManager.GetChallenge(uri);
			if (challenge == null || !challenge.TrimStart().StartsWith("Digest", StringComparison.OrdinalIgnoreCase))
			{
				return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(Credentials.UserName + ":" + Credentials.Password));
			}

			// RFC 2617 digest of the server's last challenge.
			var values = new WWWAuthenticateHeaderParser(challenge).Values;
			Func<string, string> get = key => values.Where(v => string.Equals(v.Key, key, StringComparison.OrdinalIgnoreCase)).Select(v => v.Value).FirstOrDefault();
			var realm = get("realm") ?? "";
			var nonce = get("nonce") ?? "";
			var opaque = get("opaque");
			var qop = get("qop");
			var path = uri.PathAndQuery;
			var ha1 = MD5Hex(Credentials.UserName + ":" + realm + ":" + Credentials.Password);
			var ha2 = MD5Hex(method + ":" + path);
			var sb = new StringBuilder();
			sb.AppendFormat("Digest username=\"{0}\", realm=\"{1}\", nonce=\"{2}\", uri=\"{3}\"", Credentials.UserName, realm, nonce, path);
			if (qop != null && qop.Split(',').Any(q => q.Trim() == "auth"))
			{
				var cnonce = Guid.NewGuid().ToString("N");
				const string nc = "00000001";
				sb.AppendFormat(", qop=auth, nc={0}, cnonce=\"{1}\", response=\"{2}\"", nc, cnonce, MD5Hex(ha1 + ":" + nonce + ":" + nc + ":" + cnonce + ":auth:" + ha2));
			}
			else
			{
				sb.AppendFormat(", response=\"{0}\"", MD5Hex(ha1 + ":" + nonce + ":" + ha2));
			}
			if (opaque != null)
			{
				sb.AppendFormat(", opaque=\"{0}\"", opaque);
			}
			return sb.ToString();
		}

		static string MD5Hex(string text)
		{
			using (var md5 = MD5.Create())
			{
				return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
			}
		}
	}
}
