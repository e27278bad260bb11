// Stands in for Prime31's Google Cloud Messaging plug-in: push is not rebuilt, so calls are logged and no registration answers.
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

		public static void register(string gcmSenderId)
		{
			Debug.Log("GoogleCloudMessaging.register: " + gcmSenderId);
		}
	}

	public static class GoogleCloudMessagingManager
	{
		public static event Action<Dictionary<string, object>> notificationReceivedEvent;
		public static event Action<string> registrationSucceededEvent;
		public static event Action<string> registrationFailedEvent;
	}
}
