/*
 * Receives URLs that launched the app through a native Java receiver and passes them as parsed Uri
 * objects to registered callbacks. Setup creates one hidden GameObject that survives scene loads.
 * Awake binds the receiver, then Start and each resume fetch any pending URI. Strings that do not
 * parse as a Uri are logged and dropped.
 */
using System;
using UnityEngine;

public class URLScheme : MonoBehaviour {
	private static URLScheme instance;

	private Action<Uri> callback;

	AndroidJavaClass receiver;

	/// <summary>
	/// Later calls do nothing once the instance exists.
	/// </summary>
	public static void Setup() {
		if (instance == null) {
			var obj = new GameObject(typeof(URLScheme).FullName);
			instance = obj.AddComponent<URLScheme>();
			DontDestroyOnLoad(obj);
			obj.hideFlags = HideFlags.HideInHierarchy;
		}
	}

	/// <summary>
	/// Nothing is parsed when no callback is registered.
	/// </summary>
	void OpenWithURIString(string uri) {
		if (callback != null) {
			Uri realUri = null;
			try {
				realUri = new Uri(uri);
			} catch (Exception e) {
				Debug.LogWarning(e);
			}
			if (realUri != null) {
				callback(realUri);
			}
		}
	}

	/// <summary>
	/// Calls made before Setup are silently ignored. Callbacks are combined, so registering the
	/// same one twice makes it run twice.
	/// </summary>
	public static void Register(Action<Uri> callback) {
		if (instance != null) {
			instance.callback += callback;
		}
	}

	public static void Unregister(Action<Uri> callback) {
		if (instance != null) {
			instance.callback -= callback;
		}
	}

	// Use this for initialization
	void Awake() {
		receiver = new AndroidJavaClass("jp.co.zaldetia.unity.urlscheme.URLSchemeReceiver");
	}
	
	void Start () {
		OnLaunch();
	}

	void OnApplicationPause(bool pauseStatus) {
		if (!pauseStatus) {
			OnLaunch();
		}
	}

	/// <summary>
	/// fetchUri returns null when there is no URI, and then no callback runs.
	/// </summary>
	void OnLaunch() {
		var uri = receiver.CallStatic<string>("fetchUri");
		if (uri != null) {
			OpenWithURIString(uri);
		}
	}
}
