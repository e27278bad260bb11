/*
 * Acts as a singleton front for push notifications and forwards calls to an Android binding
 * created in SingleAwake. While no binding exists, it reports not registered and an empty token.
 * It also clears delivered notifications at start and on resume.
 */
using UnityEngine;

// プッシュ通知関連のシングルトンクラス
public class PushNotification : SingletonBehaviour<PushNotification>
{
	PushNotificationBinding binding;

	public override void SingleAwake ()
	{
		// Android is the only binding created here.
		binding = new PushNotificationAndroid ();
	}

	public bool IsRegistered {
		get {
			if (binding == null) 
				return false;
			return binding.IsRegistered;
		}
	}

	public void RegisterPushToken ()
	{
		if (binding != null) {
			binding.RegisterPushToken ();
		}
	}

	public string Token {
		get {
			if (binding == null)
				return string.Empty;
			return binding.Token;
		}
	}

	void OnEnable ()
	{
		if (binding != null) {
			binding.OnEnable ();
		}
	}

	void OnDisable ()
	{
		if (binding != null) {
			binding.OnDisable ();
		}
	}

    /// <summary>
    /// 起動時にステータスバーにPush通知が出ていると邪魔なので、
    /// 届いているプッシュをすべて消す
    /// </summary>
	void Start ()
	{
		if (this.IsRegistered) {
			binding.ClearNotification ();
		}
	}
    /// <summary>
    /// 復帰時も通知バーが邪魔なので
    /// 届いているプッシュをすべて消す
    /// </summary>
    void OnApplicationPause(bool pause)
    {
		// pause is false when the app returns to the foreground.
		if (!pause && this.IsRegistered) {
			binding.ClearNotification ();
		}
    }
}
