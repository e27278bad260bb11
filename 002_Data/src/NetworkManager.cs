/*
 * Sets process-wide BestHTTP options, cache upkeep and server error handlers, and owns a single
 * socket client. Initialize must run before requests. CreateSailsInstance replaces any earlier
 * socket, and Reset clears API state, pooled connections and the socket connection.
 */
using Org.BouncyCastle.Crypto.Tls;
using ZaldeTia;
using ZaldeTia.UnityDataPath;

using BestHTTP;
using BestHTTP.Caching;

using System;

using UnityEngine;

public class NetworkManager
{
	private static Action<HTTPErrorResponse> OnErrorGlobal;
	private static Action<HTTPErrorResponse> OnTimeoutGlobal;
	private static SailsIO sails;
	public static void Initialize()
	{
		HTTPManager.IsCookiesEnabled = false;
		HTTPManager.KeepAliveDefaultValue = false;
		HTTPManager.MaxConnectionPerServer = 4;
		HTTPManager.ConnectTimeout = TimeSpan.FromSeconds (10);
		HTTPManager.RequestTimeout = TimeSpan.FromSeconds (100);
		HTTPManager.RootCacheFolderProvider = () => DataPath.InternalCachePath;
		HTTPManager.Logger.Level = BestHTTP.Logger.Loglevels.Exception;
		HTTPManager.DefaultCertificateVerifyer = new SSLVerifyer ();
		HTTPManager.Setup ();

		// Cached entries older than 7 days are removed, and the cache is trimmed to 100 × 1024 ×
		// 1024 = 104,857,600 bytes.
		var cacheParam = new HTTPCacheMaintananceParams (TimeSpan.FromDays (7), System.Convert.ToUInt64 (100 * 1024 * 1024));
		HTTPCacheService.BeginMaintainence (cacheParam);
		SetGlobalCallbacks ();
	}

	private static void SetGlobalCallbacks() {
		NetworkManager.OnErrorGlobal = ServerErrorHandler.Execute;
		NetworkManager.OnTimeoutGlobal = NetworkTimeoutHandler.Execute;
		// ServerApi receives the handlers through the fields assigned just above, so these two
		// steps must stay in this order.
		ServerApi.Initialize(OnErrorGlobal, OnTimeoutGlobal);
	}

	public static SailsIO CreateSailsInstance(UserModel user) {
		// Disconnecting first leaves only one live socket; the new client sends the user id as a
		// query value.
		if (sails != null) {
			sails.Disconnect ();
		}
		Uri endPointUri		= new Uri(SocketConfig.BaseUrl);
		var queries		= new System.Collections.Generic.Dictionary<string, string>();
		queries.Add ("userId", user.Id.ToString());
		return sails			= new SailsIO(endPointUri, queries);
	}

	public static void Reset() {
		ServerApi.Clear ();
		HTTPConnectionPool.ClearConnections ();
		if (sails != null) {
			sails.Disconnect ();
		}
	}
}
