/*
 * Holds the shared token state for platform push bindings. A null token means unregistered, and
 * storing a token sends it to the server at once.
 */
using UnityEngine;

public abstract class PushNotificationBinding
{
	protected string token;

	public bool IsRegistered {
		get {
			return token != null;
		}
	} 

	public string Token {
		get {
			if (!IsRegistered)
				return string.Empty;
			return token;
		}
	}

	protected void OnRegistered (string token)
	{
		this.token = token;
		SendToken ();
	}

	protected void SendToken ()
	{
		// A null or empty id is not sent.
		if (!string.IsNullOrEmpty(Token)) {
			Api.UserApi.RegisterPushToken( token );	
		}
	}

	public abstract void ClearNotification ();
	public abstract void RegisterPushToken ();
	public abstract void OnEnable ();
	public abstract void OnDisable ();
}
