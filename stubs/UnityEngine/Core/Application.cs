// Stand-in for UnityEngine.Application: paths under Engine.DataRoot, platform facts, quit and the log events.
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		public static event LogCallback logMessageReceivedThreaded;

		static string Folder(string name)
		{
			var path = Path.Combine(Engine.DataRoot, name);
			Directory.CreateDirectory(path);
			return path.Replace('\\', '/');
		}

		public static string persistentDataPath
		{
			get { return Folder("persistent"); }
		}

		public static string temporaryCachePath
		{
			get { return Folder("cache"); }
		}

		public static string streamingAssetsPath
		{
			get { return Folder("data/StreamingAssets"); }
		}

		// The game is built for Android.
		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static string bundleIdentifier
		{
			get { return "com.example.game"; }
		}

		public static string version
		{
			get { return "1.0.0"; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Japanese;

		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		// The Player sees it as Engine.HasQuit and stops running frames.
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Engine.Broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
			Engine.HasQuit = true;
		}

		// Engine.Reset: the scripts that listened to the log are gone.
		internal static void Reset()
		{
			logMessageReceived = null;
			logMessageReceivedThreaded = null;
		}

		// Debug calls this for every message it logs.
		internal static void CallLogCallback(string condition, string stackTrace, LogType type)
		{
			if (s_InCallback)
				return;
			s_InCallback = true;
			try
			{
				var threaded = logMessageReceivedThreaded;
				if (threaded != null)
					threaded(condition, stackTrace, type);
				var handler = logMessageReceived;
				if (handler != null && Engine.IsMainThread)
					handler(condition, stackTrace, type);
			}
			catch (System.Exception e)
			{
				// What a handler throws does not reach the code that logged.
				System.Console.WriteLine("Exception: " + e);
			}
			finally
			{
				s_InCallback = false;
			}
		}

		// A message that a log handler logs itself is not handed back to the handlers.
		[System.ThreadStatic]
		static bool s_InCallback;
	}
}
