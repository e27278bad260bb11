// Stands in for Prime31's Google Cloud Messaging plug-in: push is not rebuilt; calls are logged, and a registration
// succeeds on the next frame with this device's own made-up id, as the service would hand one out. No push arrives.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class GoogleCloudMessaging
	{
		public static void cancelAll()
		{
			Debug.Log("GoogleCloudMessaging.cancelAll");
		}

		static readonly string registrationId = "local-" + Guid.NewGuid().ToString("N");

		public static void register(string gcmSenderId)
		{
			Debug.Log("GoogleCloudMessaging.register: " + gcmSenderId);
			UniRx.Scheduler.MainThread.Schedule(() => GoogleCloudMessagingManager.RegistrationSucceeded(registrationId));
		}
	}

	public static class GoogleCloudMessagingManager
	{
		public static event Action<Dictionary<string, object>> notificationReceivedEvent;
		public static event Action<string> registrationSucceededEvent;
		public static event Action<string> registrationFailedEvent;

		internal static void RegistrationSucceeded(string registrationId)
		{
			var handler = registrationSucceededEvent;
			if (handler != null)
				handler(registrationId);
		}
	}
}
