// Stands in for unity-webview's WebViewObject: no web view on this machine; what it is asked to show is logged.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> onJS;
	Action<string> onError;
	Action<string> onLoaded;

	public void Init(Action<string> cb, bool transparent, string ua, Action<string> err, Action<string> ld, bool enableWKWebView)
	{
		Debug.Log("WebViewObject.Init: " + ua);
		onJS = cb;
		onError = err;
		onLoaded = ld;
	}

	public void LoadURL(string url)
	{
		Debug.Log("WebViewObject.LoadURL: " + url);
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		Debug.Log(string.Format("WebViewObject.SetMargins: {0} {1} {2} {3}", left, top, right, bottom));
	}

	public void SetVisibility(bool v)
	{
		Debug.Log("WebViewObject.SetVisibility: " + v);
	}
}
