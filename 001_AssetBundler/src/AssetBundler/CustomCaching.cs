/*
 * Stores downloaded bundle bytes and their version hashes as files under a root folder, for the
 * custom loader that does not use Unity's built-in cache. Each bundle has two sibling files: the
 * data at rootPath/name, and a text file holding the Hash128 whose path has the extension changed
 * to "version". An entry counts as valid only if the version file exists, its hash equals the
 * expected one, and the data file exists. Initialize or InitializeForEditor must run before any
 * path is built, because rootPath throws until it is set.
 */
using System;
using System.IO;
using UnityEngine;

namespace AssetBundler
{
    public class CustomCaching
    {
        static string _rootPath;
        public static string rootPath {
            get
            {
                // Unity Editor内では初期化しないで使うことあるよ
                if (_rootPath == null) throw new Exception("CustomCaching is not initialized"); 
                return _rootPath;
            }
            private set { _rootPath = value; }
        }

        public static void InitializeForEditor()
        {
            rootPath = Application.temporaryCachePath + "/custom_caching";
        }

        /// <summary>
        /// Takes the folder as a parameter, so the caller supplies the temporary cache path instead
        /// of Application being queried here.
        /// </summary>
        public static void Initialize(string temporaryCachePath)
        {
            rootPath = temporaryCachePath + "/custom_caching";
        }

        public static void CleanCache()
        {
            // Removes the whole root folder with every data and version file; the delete is
            // recursive because bundle names can contain subfolders.
            if (Directory.Exists(rootPath)) Directory.Delete(rootPath, true);
        }

        public static void CleanCache(string assetBundleName)
        {
            // Deletes each of the entry's two files only if it exists, so a partial entry holding
            // just one of them is cleared as well.
            var cachePath = GetCachePath(assetBundleName);
            if (File.Exists(cachePath))
            {
                CustomCachingLog.Log("delete cache: " + cachePath);
                File.Delete(cachePath);
            }
            var versionPath = GetVersionPath(assetBundleName);
            if (File.Exists(versionPath))
            {
                CustomCachingLog.Log("delete version: " + versionPath);
                File.Delete(versionPath);
            }
        }

        public static string GetCachePath(string assetBundleName)
        {
            return rootPath + "/" + assetBundleName;
        }

        static string GetVersionPath(string assetBundleName)
        {
            var target = rootPath + "/" + assetBundleName;
            // For example, "ui/title.unity3d" maps to "<rootPath>/ui/title.version", next to its
            // data file.
            return Path.ChangeExtension(target, "version");
        }

        public static bool IsCached(string assetBundleName, Hash128 versionHash)
        {
            // A hash that differs from versionHash means the stored bytes belong to another
            // version of the bundle, so the entry counts as not cached.
            if (!File.Exists(GetVersionPath(assetBundleName))) return false;
            if (ReadVersion(assetBundleName) != versionHash) return false;
            if (!File.Exists(GetCachePath(assetBundleName))) return false;
            return true;
        }

        public static Hash128 ReadVersion(string assetBundleName)
        {
            Hash128 versionHash;
            using (var fileStream = new StreamReader(GetVersionPath(assetBundleName), System.Text.Encoding.ASCII))
            {
                // Only the first line is parsed; WriteVersion writes the hash's string form as
                // that single line.
                versionHash = Hash128.Parse(fileStream.ReadLine());
            }
            return versionHash;
        }

        public static void WriteVersion(string assetBundleName, Hash128 versionHash)
        {
            // The false argument overwrites any existing version file instead of appending to it.
            using (var fileStream = new StreamWriter(GetVersionPath(assetBundleName), false, System.Text.Encoding.ASCII))
            {
                fileStream.WriteLine(versionHash.ToString());
            }
            CustomCachingLog.LogFormat("WriteVersion() {0}", assetBundleName);
        }

        public static void WriteCache(string assetBundleName, byte[] bytes)
        {
            var path = GetCachePath(assetBundleName);
            var folderPath = Path.GetDirectoryName(path);
            // Creates intermediate folders for names that contain subpaths; FileMode.Create then
            // overwrites any older data.
            Directory.CreateDirectory(folderPath);

            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                stream.Write(bytes, 0, bytes.Length);
            }

            CustomCachingLog.LogFormat("WriteCache() {0} <= {1}", path, assetBundleName);
        }

        public static byte[] ReadCache(string assetBundleName)
        {
            var path = GetCachePath(assetBundleName);
            byte[] bytes = null;
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                // The buffer is sized to the whole file, so the bundle comes back as one array.
                bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);
            }
            return bytes;
        }

        /// <summary>
        /// Makes the same three checks as IsCached, but the hash is read through ReadVersionAsync
        /// and the answer goes to onComplete instead of being returned; a missing version file
        /// answers false at once, without any read.
        /// </summary>
        public static void IsCachedAsync(string assetBundleName,
            Hash128 versionHash,
            Action<bool> onComplete)
        {
            // まずVERSION無い場合
            if (!File.Exists(GetVersionPath(assetBundleName)))
            {
                onComplete(false);
                return;
            }

            // Versionチェック
            ReadVersionAsync(assetBundleName, (filedHash) =>
            {
                CustomCachingLog.LogFormat("ReadVersionAsync() {0} : file[{1}] : mani[{2}]", assetBundleName, filedHash, versionHash);
                if (filedHash != versionHash)
                {
                    onComplete(false);
                    return;
                }

                // 最後にCACHEの中身を確認
                if (!File.Exists(GetCachePath(assetBundleName)))
                {
                    onComplete(false);
                    return;
                }

                // ここまできたらCACHE使える
                onComplete(true);

            }, (exception) =>
            {
                // On a read failure the entry is deleted, so the next check finds no version file,
                // and the exception is then rethrown from the callback.
                CleanCache(assetBundleName);
                throw exception;
            });
        }

        public static void WriteVersionAsync(string assetBundleName,
            Hash128 versionHash,
            Action onComplete,
            Action<Exception> onError)
        {
        }

        public static void WriteCacheAsync(string assetBundleName, 
            byte[] bytes,
            Action onComplete, 
            Action<Exception> onError)
        {
        }

        public static void ReadVersionAsync(string assetBundleName,
            Action<Hash128> onComplete,
            Action<Exception> onError)
        {
        }

        public static void ReadCacheAsync(string assetBundleName,
            Action<byte[]> onComplete,
            Action<Exception> onError)
        {
        }

    }
}
