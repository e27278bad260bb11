// Stands in for the Facebook SDK (Facebook.Unity): not rebuilt; initialising, app events and purchases are logged.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static void Init(string appId, bool cookie, bool logging, bool status, bool xfbml, bool frictionlessRequests, string authResponse, HideUnityDelegate onHideUnity, InitDelegate onInitComplete)
		{
			Debug.Log("FB.Init: " + appId);
			IsInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public static void ActivateApp()
		{
			Debug.Log("FB.ActivateApp");
		}

		public static void LogAppEvent(string logEvent)
		{
			Debug.Log("FB.LogAppEvent: " + logEvent);
		}

		public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
		{
			Debug.Log("FB.LogPurchase: " + logPurchase + " " + currency);
		}
	}

	// The settings the SDK's editor asset holds: one app per label.
	public static class FacebookSettings
	{
		public static List<string> AppLabels { get; set; } = new List<string> { "Develop", "Production" };

		public static List<string> AppIds { get; set; } = new List<string> { "YOUR_FACEBOOK_DEVELOP_APP_ID", "YOUR_FACEBOOK_PRODUCTION_APP_ID" };

		public static bool Cookie { get; set; } = true;
	}
}
