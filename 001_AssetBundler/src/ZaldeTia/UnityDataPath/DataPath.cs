/*
 * Public-facing static facade over AndroidPathUtil, exposing the same storage checks and directory
 * paths under a namespace.
 */
using UnityEngine;

namespace ZaldeTia.UnityDataPath
{
    /// <summary>
    /// Every property forwards directly, so caching and null results follow AndroidPathUtil. The
    /// external paths stay null while storage is not writeable.
    /// </summary>
    public class DataPath
    {
        public static bool WriteableExternalStorage
        {
            get { return AndroidPathUtil.writeableExternalStorage; }
        }

        public static bool ReadableExternalStorage
        {
            get { return AndroidPathUtil.readableExternalStorage; }
        }

        public static string InternalFilesPath
        {
            get { return AndroidPathUtil.internalFilesPath; }
        }

        public static string InternalCachePath
        {
            get { return AndroidPathUtil.internalCachePath; }
        }

        public static string ExternalFilesPath
        {
            get { return AndroidPathUtil.externalFilesPath; }
        }

        public static string ExternalCachePath
        {
            get { return AndroidPathUtil.externalCachePath; }
        }
    }
}
