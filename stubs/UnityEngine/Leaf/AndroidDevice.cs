// Stands in for the Android device behind AndroidJavaObject/AndroidJavaClass: the few Java calls the game makes
// get the answers a device would give, with its folders under Engine.DataRoot; any other call gets the default.
using System.IO;

namespace UnityEngine
{
	static class AndroidDevice
	{
		const int ApiLevel = 26;

		public static object Answer(AndroidJavaObject target, string className, string member, object[] args)
		{
			switch (member)
			{
				case "SDK_INT":
				case "targetSdkVersion":
					return ApiLevel;
				case "currentActivity":
				case "getApplicationInfo":
					return new AndroidJavaObject("android.app.Activity");
				case "getFilesDir":
					return Folder("files");
				case "getCacheDir":
					return Folder("cache");
				case "getExternalFilesDir":
					return Folder("external-files");
				case "getExternalCacheDir":
					return Folder("external-cache");
				case "getAbsolutePath":
					return target.path;
				case "getExternalStorageState":
					return "mounted";
				case "checkSelfPermission":
				case "checkPermission":
					return 0;
				case "getBlockSizeLong":
					return 1L;
				case "getAvailableBlocksLong":
					return new DriveInfo(Path.GetPathRoot(Engine.DataRoot)).AvailableFreeSpace;
			}
			return null;
		}

		static AndroidJavaObject Folder(string name)
		{
			var path = Path.Combine(Engine.DataRoot, name);
			Directory.CreateDirectory(path);
			return new AndroidJavaObject("java.io.File") { path = path };
		}
	}
}
