/*
 * Base for load and download requests. It holds the one static manager that every request uses and
 * exposes manager-wide operations as static members. The manager is created lazily: the first
 * access through Manager installs a WWWAssetBundleManager, unless Setup was called first to choose
 * another type. IsCached and VersionHash add the same ".unity3d" extension that the request
 * constructors apply, so lookups match request keys.
 */
using System;
using UnityEngine;
using System.IO;

namespace AssetBundler
{
    public abstract class AssetRequestBase : IDisposable
    {

		static AbstractManager manager;

        protected static AbstractManager Manager 
        {
            get 
            {
                if (manager == null) Setup<WWWAssetBundleManager>();
				return manager;
            }
        }

        /// <summary>
        /// Call before the first use of Manager to pick the manager type; a later call replaces the
        /// instance that all following static calls reach.
        /// </summary>
        public static void Setup<M>() where M : AbstractManager
        {
            manager = AbstractManager.Generate<M>();
        }

        public static void Initialize(Uri baseURL, Action<float> progress, Action complete, Action<Exception> error)
        {
            Manager.Initialize(baseURL, progress, complete, error);
        }

        public static bool IsCached(string assetBundleName)
        {
            assetBundleName = Path.ChangeExtension(assetBundleName, "unity3d");
            return Manager.IsCached(assetBundleName);
        }

        public static bool IsBusy 
        {
            get
            {
                return Manager.IsBusy;
            }
        }

        public static int BusyNum 
        {
            get 
            {
                return Manager.BusyNum;
            }
        }

        public static int BusySemaphoreNum 
        {
            get 
            {
                return Manager.BusySemaphoreNum;
            }
        }

        public static Hash128 VersionHash(string assetBundleName)
        {
            assetBundleName = Path.ChangeExtension(assetBundleName, "unity3d");
            return Manager.VersionHash(assetBundleName);
        }

        public static void CleanCache(Action complete)
        {
            Manager.CleanCache(complete);
        }

        public static void AbortAll()
        {
            Manager.AbortAll();
        }

		public static void UpdateShader(UnityEngine.Object obj)
		{
        }

        public static void ReportGlobalError(Exception ex)
        {
            manager.ReportGlobalError(ex);
        }

        public abstract void Dispose();
    }
}
