/*
 * Static wrapper around a native Java notification controller, built once when the class is first
 * used. Scheduling, cancelling one notification and clearing fired notifications call the Java
 * object. The permission, settings and cancel-all methods do no native work.
 */
using UnityEngine;

public class LocalNotificationService
{
	/// <summary>
	/// Stays empty until Initialize is called.
	/// </summary>
	private static string appName = string.Empty;

	private static AndroidJavaObject nativeObj = new AndroidJavaObject ("jp.co.beldatra.mylibrary.LocalNotificationController");

	public static void Initialize (string appName)
	{
		LocalNotificationService.appName = appName;
	}

	public static bool IsNotificationPermitted ()
	{
		// Always reports that notifications are permitted.
		return true;
	}

	public static void OpenAppSettingPage ()
	{
		// do nothing
	}

	public static void RegisterNotificationSettings ()
	{
		// do nothing
	}

	public static void SetNotification (string message, int delayTime, int id, int badgeNumber = 1)
	{
		if (nativeObj != null) {
			// delayTime is cast to long so the JNI call passes a long argument, and the app name
			// goes along with the message.
			nativeObj.Call ("sendNotification", (long)delayTime, id, appName, message);
		}
	}

	public static void CancelNotification (int id)
	{
		if (nativeObj != null) {
			nativeObj.Call ("cancelNotification", id);
		}
	}

	public static void CancelAllFiredNotifications ()
	{
		if (nativeObj != null) {
			nativeObj.Call ("CancelAllFiredNotifications");
		}
	}

	public static void CancelAllNotifications ()
	{
		// Do nothing
	}
}
