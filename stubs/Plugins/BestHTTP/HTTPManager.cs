// Stands in for BestHTTP's HTTPManager: the settings requests are sent with, and the queue of their callbacks, run on the engine's frame loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Org.BouncyCastle.Crypto.Tls;
using UnityEngine;

namespace BestHTTP
{
	public static class HTTPManager
	{
		public static bool IsCookiesEnabled { get; set; } = true;

		public static bool KeepAliveDefaultValue { get; set; } = true;

		public static int MaxConnectionPerServer { get; set; } = 4;

		// HttpClient has no separate connect timeout on this runtime; the whole request is bounded by
		// its Timeout.
		public static TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);

		public static TimeSpan RequestTimeout { get; set; } = TimeSpan.FromSeconds(60);

		public static Func<string> RootCacheFolderProvider { get; set; }

		public static BestHTTP.Logger.ILogger Logger { get; set; } = new BestHTTP.Logger.DefaultLogger();

		public static ICertificateVerifyer DefaultCertificateVerifyer { get; set; }

		// Not BestHTTP's: a setting of the Player and the tests, as a hosts file holds. Each host (with its port where the
		// code names one) is reached at the address given here; any other host as it is. Empty: every host as it is.
		public static readonly Dictionary<string, string> Hosts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		static readonly ConcurrentQueue<Action> callbacks = new ConcurrentQueue<Action>();
		static readonly Dictionary<string, SemaphoreSlim> connections = new Dictionary<string, SemaphoreSlim>();
		// The last WWW-Authenticate challenge each server sent, so Credentials answer it in kind.
		static readonly ConcurrentDictionary<string, string> challenges = new ConcurrentDictionary<string, string>();
		static HttpClient client;
		static HTTPUpdateDelegator delegator;

		public static void Setup()
		{
			CheckDelegator();
			client = null;
		}

		// Runs the callbacks of the requests and sockets that finished since the last frame.
		public static void OnUpdate()
		{
			Action callback;
			int count = callbacks.Count;
			while (count-- > 0 && callbacks.TryDequeue(out callback))
			{
				try
				{
					callback();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		internal static void CheckDelegator()
		{
			if (delegator == null)
			{
				var go = new GameObject("HTTP Update Delegator");
				UnityEngine.Object.DontDestroyOnLoad(go);
				delegator = go.AddComponent<HTTPUpdateDelegator>();
			}
		}

		internal static void EnqueueCallback(Action callback)
		{
			callbacks.Enqueue(callback);
		}

		// Where a request to the uri goes (Hosts).
		internal static Uri Route(Uri uri)
		{
			string address;
			if (!Hosts.TryGetValue(uri.Authority, out address) && !Hosts.TryGetValue(uri.Host, out address))
				return uri;
			var to = new Uri(uri.Scheme + "://" + address);
			return new UriBuilder(uri) { Host = to.Host, Port = to.Port }.Uri;
		}

		internal static string GetRootCacheFolder()
		{
			return RootCacheFolderProvider != null ? RootCacheFolderProvider() : Application.persistentDataPath;
		}

		internal static HttpClient Client
		{
			get
			{
				var c = client;
				if (c == null)
				{
					var handler = new HttpClientHandler
					{
						UseCookies = IsCookiesEnabled,
						AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
					};
					if (DefaultCertificateVerifyer != null)
					{
						var verifyer = DefaultCertificateVerifyer;
						handler.ServerCertificateCustomValidationCallback = (message, cert, chain, errors) => Verify(verifyer, message.RequestUri, cert, chain);
					}
					c = client = new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
				}
				return c;
			}
		}

		static bool Verify(ICertificateVerifyer verifyer, Uri uri, X509Certificate2 cert, X509Chain chain)
		{
			var raw = chain != null && chain.ChainElements.Count > 0
				? chain.ChainElements.Cast<X509ChainElement>().Select(e => e.Certificate.RawData)
				: new[] { cert.RawData };
			var certs = raw.Select(r => Org.BouncyCastle.Asn1.X509.X509CertificateStructure.GetInstance(Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(r))).ToArray();
			return verifyer.IsValid(uri, certs);
		}

		// At most MaxConnectionPerServer requests of one server are in flight; the others wait (Queued).
		internal static SemaphoreSlim ConnectionsTo(Uri uri)
		{
			lock (connections)
			{
				SemaphoreSlim slots;
				var key = uri.Scheme + "://" + uri.Authority;
				if (!connections.TryGetValue(key, out slots))
				{
					slots = new SemaphoreSlim(Math.Max(1, MaxConnectionPerServer));
					connections.Add(key, slots);
				}
				return slots;
			}
		}

		internal static void SetChallenge(Uri uri, string challenge)
		{
			challenges[uri.Authority] = challenge;
		}

		internal static string GetChallenge(Uri uri)
		{
			string challenge;
			return challenges.TryGetValue(uri.Authority, out challenge) ? challenge : null;
		}

		internal static void Log(BestHTTP.Logger.Loglevels level, string division, string message)
		{
			var logger = Logger as BestHTTP.Logger.DefaultLogger;
			if (logger != null)
			{
				logger.Log(level, division, message);
			}
			else if (level >= Logger.Level)
			{
				Debug.Log("[BestHTTP " + division + "] " + message);
			}
		}
	}

	// The hidden object whose Update runs HTTPManager.OnUpdate each frame, as BestHTTP's does.
	public sealed class HTTPUpdateDelegator : MonoBehaviour
	{
		void Update()
		{
			HTTPManager.OnUpdate();
		}
	}
}
