/*
 * Looks up Android runtime facts and app storage directories through JNI and caches each answer in
 * a static field after its first successful lookup. Each lookup reaches the current Unity activity
 * through processActivity, which disposes the Java references once the callback returns. The
 * storage-state properties decide whether the external paths are queried at all. While they report
 * false, those paths stay null and are asked for again on the next read. Permission checks pick an
 * API according to apiLevel, so the first permission check also fixes the cached API level.
 */
using UnityEngine;

public static class AndroidPathUtil
{
	public static class AndroidExternalStorageState
	{
		public const string MEDIA_MOUNTED = "mounted";
		public const string MEDIA_MOUNTED_READ_ONLY = "mounted_ro";
	}

	public enum AndroidPermission {
		READ_EXTERNAL_STORAGE, 	// android.permission.READ_EXTERNAL_STORAGE
		WRITE_EXTERNAL_STORAGE, // android.permission.WRITE_EXTERNAL_STORAGE
	}

	/// <summary>
	/// Android API levels used as thresholds: 19 for the storage checks and 23 for the runtime
	/// permission check.
	/// </summary>
	private const int VERSION_CODE_K = 19;
	private const int VERSION_CODE_M = 23;

	private const int PERMISSION_GRANTED = 0; // android.content.pm.PackageManager.PERMISSION_GRANTED

	/// <summary>
	/// Zero means the value has not been read yet, because no real API or target SDK level is zero.
	/// </summary>
	private static int _apiLevel;
	private static int _targetSdkVersion;

	/// <summary>
	/// Null means the path has not been fetched yet, or the Java call returned no directory.
	/// </summary>
	private static string _internalFilesPath;
	private static string _internalCachePath;
	private static string _externalFilesPath;
	private static string _externalCachePath;

	/// <summary>
	/// Reads Build.VERSION.SDK_INT once, then serves the cached value.
	/// </summary>
	public static int apiLevel {
		get {
			if (_apiLevel == 0) {
				using (AndroidJavaClass buildVersionClass = new AndroidJavaClass("android.os.Build$VERSION")) {
					_apiLevel = buildVersionClass.GetStatic<int>("SDK_INT");
				}
			}
			
			return _apiLevel;
		}
	}
	
	/// <summary>
	/// Reads targetSdkVersion from the activity's ApplicationInfo once, then serves the cached
	/// value.
	/// </summary>
	public static int targetSdkVersion {
		get {
			if (_targetSdkVersion == 0) {
				processActivity((AndroidJavaObject activity) => {
					using (AndroidJavaObject application = activity.Call<AndroidJavaObject>("getApplicationInfo")) {
						_targetSdkVersion = application.Get<int>("targetSdkVersion");
					}
				});
			}
			
			return _targetSdkVersion;
		}
	}

	/// <summary>
	/// From API 19 it answers true without asking Android. Below that, storage must report exactly
	/// "mounted" and the write permission must be granted.
	/// </summary>
	public static bool writeableExternalStorage {
		get {
			if (apiLevel >= VERSION_CODE_K) return true;
			if (getExternalStorageState() == AndroidExternalStorageState.MEDIA_MOUNTED &&
				checkSelfPermission(AndroidPermission.WRITE_EXTERNAL_STORAGE)) return true;
			return false;
		}
	}
	
	/// <summary>
	/// From API 19 it answers true. Below that, a mounted or read-only mounted card is accepted
	/// when the permission check below passes.
	/// </summary>
	public static bool readableExternalStorage {
		get {
			if (apiLevel >= VERSION_CODE_K) return true;
			string state = getExternalStorageState();
			if (state == AndroidExternalStorageState.MEDIA_MOUNTED ||
				state == AndroidExternalStorageState.MEDIA_MOUNTED_READ_ONLY) {
				if (checkSelfPermission(AndroidPermission.WRITE_EXTERNAL_STORAGE)) return true;
			}
			return false;
		}
	}
	
	public static string internalFilesPath {
		get {
			if (_internalFilesPath == null) {
				_internalFilesPath = getPath (activity => {
					return activity.Call<AndroidJavaObject> ("getFilesDir");
				});
			}
			
			return _internalFilesPath;
		}
	}
	
	public static string internalCachePath {
		get {
			if (_internalCachePath == null) {
				_internalCachePath = getPath (activity => {
					return activity.Call<AndroidJavaObject> ("getCacheDir");
				});
			}
			
			return _internalCachePath;
		}
	}

	/// <summary>
	/// A null result is not cached. If storage later becomes writeable, the next read queries
	/// Android again.
	/// </summary>
	public static string externalFilesPath {
		get {
			if (_externalFilesPath == null && writeableExternalStorage) {
				_externalFilesPath = getPath (activity => {
					// The explicit null argument asks Android for the root of the app's external
					// files directory rather than a typed subfolder.
					return activity.Call<AndroidJavaObject> ("getExternalFilesDir", null);
				});
			}
			
			return _externalFilesPath;
		}
	}
	
	public static string externalCachePath {
		get {
			if (_externalCachePath == null && writeableExternalStorage) {
				_externalCachePath = getPath (activity => {
					return activity.Call<AndroidJavaObject> ("getExternalCacheDir");
				});
			}
			
			return _externalCachePath;
		}
	}

	/// <summary>
	/// The enum name becomes the permission string, so WRITE_EXTERNAL_STORAGE turns into
	/// "android.permission.WRITE_EXTERNAL_STORAGE".
	/// </summary>
	public static bool checkSelfPermission (AndroidPermission permission)
	{
		return checkSelfPermission ("android.permission." + permission.ToString ());
	}
	
	/// <summary>
	/// From API 23 this asks the activity. Earlier versions ask the PackageManager about this app's
	/// bundle identifier. Either call counts as granted only when it returns 0.
	/// </summary>
	public static bool checkSelfPermission (string permission)
	{
		bool result = false;
		
		if (apiLevel >= VERSION_CODE_M) {
			processActivity ((AndroidJavaObject activity) => {
				result = activity.Call<int> ("checkSelfPermission", permission) == PERMISSION_GRANTED;
			});
		} else {
			processActivity ((AndroidJavaObject activity) => {
				using (AndroidJavaObject pm = activity.Call<AndroidJavaObject> ("getPackageManager")) {
					result = pm.Call<int> ("checkPermission", permission, Application.bundleIdentifier) == PERMISSION_GRANTED;
				}
			});
		}
		
		return result;
	}
	
	/// <summary>
	/// Returns Android's raw state string, which is compared against the constants above.
	/// </summary>
	public static string getExternalStorageState ()
	{
		string state;
		using (AndroidJavaClass environment = new AndroidJavaClass ("android.os.Environment")) {
			state = environment.CallStatic<string> ("getExternalStorageState");
		}
		return state;
	}
	
	/// <summary>
	/// The activity reference is disposed when func returns, so func must not keep it.
	/// </summary>
	private static void processActivity (System.Action<AndroidJavaObject> func)
	{
		using (AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject> ("currentActivity")) {
				func (activity);
			}
		}
	}
	
	/// <summary>
	/// Returns null when func yields no directory object, otherwise that directory's absolute path.
	/// </summary>
	private static string getPath (System.Func<AndroidJavaObject, AndroidJavaObject> func)
	{
		string path = null;
		
		processActivity((AndroidJavaObject activity) => {
			using (AndroidJavaObject dir = func (activity)) {
				if (dir != null) path = dir.Call<string> ("getAbsolutePath");
			}
		});
		
		return path;
	}
}
