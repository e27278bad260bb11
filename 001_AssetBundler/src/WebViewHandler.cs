/*
 * WebView wrapper that loads web URLs directly and serves local pages by first copying them from
 * StreamingAssets into persistentDataPath. It then loads that copy as a file URL. It also turns
 * screen-space corners into the edge margins the base view expects.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class WebViewHandler : WebViewObject {

	private string url;

	public static WebViewHandler GenerateTo(GameObject parent)
	{
		// Creates a new GameObject under parent and resets its local position, rotation and scale.
		var obj = new GameObject ("WebViewHandler");
		var jsListener = obj.AddComponent<WebViewHandler> ();

		jsListener.transform.parent = parent.transform;

		Normalize (jsListener.gameObject);

		return jsListener;
	}

	private static void Normalize (GameObject gameObj)
	{
		Transform self = gameObj.transform;
		self.localPosition = Vector3.zero;
		self.localRotation = Quaternion.identity;
		self.localScale = Vector3.one;
	}

	public new void LoadURL(string url)
	{
		// Only URLs starting with "http" go straight to the view. Any other value is treated as a
		// path relative to StreamingAssets.
		if (url.StartsWith ("http") || url.StartsWith ("https")) {
			base.LoadURL(EncodeURL (url));
			return;
		}

		StartCoroutine (LoadURLRoutine (url));
	}

	System.Collections.IEnumerator LoadURLRoutine(string url)
	{
		// WebViewの挙動が変わるように、小文字で記述しないと反映できないため、 "index.HTML" のように反映してみても通常404となってしまう。
		// よってこちらで無理やりコピー
		string[] exts = { ".jpg", ".html"};
		// For "index.html" it copies both "index.jpg" and "index.html". The page is copied last,
		// just before it is loaded.
		foreach (string ext in exts) {
			string encodeUrl = url.Replace(".html", ext);

			string src = Path.Combine(Application.streamingAssetsPath, encodeUrl);
			string dst = Path.Combine(Application.persistentDataPath, encodeUrl);

			byte[] result = null;

			// On Android the StreamingAssets path is a URL inside the APK, so File cannot read it
			// and WWW is used instead.
			if (src.Contains("://")) {  // for Android
				var www = new WWW(src);
				yield return www;
				result = www.bytes;
			} else {
				// A missing file is skipped only on this branch. The WWW branch writes whatever
				// bytes it receives.
				if (!File.Exists(src)) {
					continue;
				}
				result = File.ReadAllBytes(src);
			}
			// File.WriteAllBytes does not create folders, so any subfolder in the path must
			// already exist under persistentDataPath.
			File.WriteAllBytes(dst, result);
		}

		base.LoadURL(EncodeURL(url));
		yield return null;
	}

	/// <summary>
	/// WebView 用にURL生成
	/// </summary>
	/// <param name="source"> 元の文字列 </param>
	static string EncodeURL(string source) {
		if (source.StartsWith ("http") || source.StartsWith ("https")) {
			return source.Replace(" ", "%20");
		}

		var path = Path.Combine(Application.persistentDataPath, source);

		return "file://" + path.Replace(" ", "%20");
	}

	/// <summary>
	/// Screen coordinates start at the bottom left, so each margin is the smallest distance from a
	/// corner to that screen edge. On a 1080x1920 screen with corners (100,200) and (980,1700),
	/// this gives left 100, top 220, right 100 and bottom 200. An empty list passes int.MaxValue
	/// for all four.
	/// </summary>
	public void SetMarginsFromCorners(List<Vector3> screenCorners) {
			int left = int.MaxValue;
			int top = int.MaxValue;
			int right = int.MaxValue;
			int bottom = int.MaxValue;
			foreach (var corner in screenCorners) {
				int x = Mathf.RoundToInt(corner.x);
				if (left > x) {
					left = x;
				}
				x = Mathf.RoundToInt(Screen.height - corner.y);
				if (top > x) {
					top = x;
				}
				x = Mathf.RoundToInt(Screen.width - corner.x);
				if (right > x) {
					right = x;
				}
				x = Mathf.RoundToInt(corner.y);
				if (bottom > x) {
					bottom = x;
				}
			}
			SetMargins(left, top, right, bottom);
	}
}
