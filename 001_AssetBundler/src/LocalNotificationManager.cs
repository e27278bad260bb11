/*
 * Scene-level front end for local notifications that forwards every call to
 * LocalNotificationService and pairs each one with an editor hook. Those editor hooks currently do
 * nothing. Notifications that have already fired are cleared on Start and each time the app
 * resumes. The static set and cancel methods go through Instance, so one must be reachable when
 * they are called.
 */
using UnityEngine;

public class LocalNotificationManager : SingletonBehaviour<LocalNotificationManager> {

	/// <summary>
	/// Stores the app name, which SetNotification later passes to the native side.
	/// </summary>
	public void Initialize(string appName)
	{
		LocalNotificationService.Initialize(appName);
		InitializeEditor(appName);
	}

	void Start()
	{
		LocalNotificationService.CancelAllFiredNotifications();
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// Runs only on resume, since pauseStatus is true when the app goes to the background.
		if (pauseStatus) return;

		LocalNotificationService.CancelAllFiredNotifications();
	}

	public static void RegisterNotificationSettings()
	{
		LocalNotificationService.RegisterNotificationSettings();
	}

	public static bool IsNotificationPermitted()
	{
		return LocalNotificationService.IsNotificationPermitted();
	}

	public static void OpenApplicationSettings()
	{
		LocalNotificationService.OpenAppSettingPage();
	}

	/// <summary>
	/// Sets the notification.
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="fireDateSecond">Fire date second after the current time.</param>
	/// <param name="id">Identifier.</param>
	public static void SetNotification(string message, int fireDateSecond, int id)
	{
		// The badge number is always 1. fireDateSecond counts seconds from now, so 60 means one
		// minute ahead.
		LocalNotificationService.SetNotification(message, fireDateSecond, id, 1);
		Instance.SetEditorNotification(message, fireDateSecond, id);
	}

	public static void CancelNotification(int id)
	{
		LocalNotificationService.CancelNotification(id);
		Instance.CancelEditorNotification(id);
	}

	public static void CancelAllNotification()
	{
		LocalNotificationService.CancelAllNotifications();
		Instance.CancelAllEditorNotification();
	}

	#region Editor

	void InitializeEditor(string appName)
	{
	}

	void SetEditorNotification(string message, int fireDateSecond, int id)
	{
	}

	void CancelEditorNotification(int id)
	{
	}

	void CancelAllEditorNotification()
	{
	}
	#endregion
}
