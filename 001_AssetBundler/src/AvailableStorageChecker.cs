/*
 * Reports the free space, in whole megabytes, on the volume holding the app's temporary cache path
 * by querying Android's StatFs through Unity's Java bridge; the public method just forwards to the
 * Android helper.
 */
using UnityEngine;
public static class AvailableStorageChecker
{
    private static int GetAndroidStorageAvailableMB()
    {
        const string androidVersionClass = "android.os.Build$VERSION";
        AndroidJavaClass buildVersionClass = new AndroidJavaClass(androidVersionClass);
        int sdkInt = buildVersionClass.GetStatic<int>("SDK_INT");

        // https://developer.android.com/reference/android/os/StatFs
        // as of API 18 "The new APIs use statistics of the logical size of the file system"
        if (sdkInt < 18)
        {
            // Callers get -1 as the signal that no figure is available on these older releases.
            return -1;
        }

        AndroidJavaObject statFs = new AndroidJavaObject("android.os.StatFs", Application.temporaryCachePath);
        long availBlocksLong = statFs.Call<long>("getAvailableBlocksLong");
        long sizePerBlockLong = statFs.Call<long>("getBlockSizeLong");

        long availBytes = availBlocksLong * sizePerBlockLong;
        // convert to MB
        const long bytesInMegabyte = 1048576L;
        // Integer division truncates, so 1572864 bytes gives 1 MB.
        availBytes = availBytes / bytesInMegabyte;
        return (int)availBytes;
    }
    public static int GetStorageAvailableMB()
    {
        return GetAndroidStorageAvailableMB();
    }
}
