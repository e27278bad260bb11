/*
 * Connects the binding to the Prime31 Google Cloud Messaging plugin. register starts the request,
 * and the success event stores the token and sends it to the server.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class PushNotificationAndroid : PushNotificationBinding
{
	public override void ClearNotification ()
	{
		GoogleCloudMessaging.cancelAll ();
	}

	public override void RegisterPushToken ()
	{
		// Clearing the token first keeps IsRegistered false until a new id arrives.
		token = null;
		GoogleCloudMessaging.register (NativeConfig.GooglePlay.senderId);
	}

	public override void OnEnable ()
	{
		// Each handler added here needs its matching removal in OnDisable; otherwise repeated
		// enables would call the handlers more than once.
		GoogleCloudMessagingManager.notificationReceivedEvent += NotificationReceivedEvent;
		GoogleCloudMessagingManager.registrationSucceededEvent += RegistrationSucceededEvent;
		GoogleCloudMessagingManager.registrationFailedEvent += RegistrationFailedEvent;
	}

	public override void OnDisable ()
	{
		GoogleCloudMessagingManager.notificationReceivedEvent -= NotificationReceivedEvent;
		GoogleCloudMessagingManager.registrationSucceededEvent -= RegistrationSucceededEvent;
		GoogleCloudMessagingManager.registrationFailedEvent -= RegistrationFailedEvent;
	}


	void RegistrationSucceededEvent (string registrationId)
	{
		Debug.Log ("registrationSucceededEvent: " + registrationId);
		OnRegistered (registrationId);
	}

	void RegistrationFailedEvent (string error)
	{
		// A failure is only logged, so the token stays null.
		Debug.Log ("registrationFailedEvent: " + error);
	}

	void NotificationReceivedEvent (Dictionary<string, object> dict)
	{
		Debug.Log ("notificationReceivedEvent");
	}
}
