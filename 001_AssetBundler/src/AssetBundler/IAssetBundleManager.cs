/*
 * Declares two contracts: a coroutine-style bundle manager, and the per-bundle loader that
 * WWWAssetBundleLoad and WWWCustomAssetBundleLoad implement. A loader is started with
 * LoadFromCacheOrDownload or Download. It is then polled through Update, IsDone and Progress until
 * it finishes, hands over its bundle through LoadAssetBundle or LoadAssetBundleAsync, and is
 * disposed.
 */
using System.Collections;
using UnityEngine;

namespace AssetBundler
{
	public interface IAssetBundleManager
	{
        string TargetPlatformName { get; }
        void SimulateAssetBundleInEditor(bool isOn);

		IEnumerator Initialize(System.Action complete);
        void UnloadAssetBundle(string assetBundleName);
        bool IsCached(string assetBundleName);
		string[] GetAllAssetBundleNames(System.Action complete);
        IEnumerator LoadAssetAsync(string assetBundleName,
			string assetName, 
			System.Type type, 
			System.Action<UnityEngine.Object> onComplete, 
			System.Action<System.Exception> onError);
        IEnumerator LoadAssetsAsync(string assetBundleName,
            string[] assetNames,
            System.Type type,
            System.Action<UnityEngine.Object> onComplete,
            System.Action<System.Exception> onError);
        IEnumerator LoadAllAssetsAsync(string assetBundleName,
			System.Type type,
			System.Action<UnityEngine.Object[]> onComplete, 
			System.Action<System.Exception> onError);
        IEnumerator AsyncOperation(System.Action complete);
	}

	public interface IAssetBundleLoad 
    {
        void LoadFromCacheOrDownload(System.Uri url, Hash128 versionHash);
        void Download(System.Uri url);
        void Update();
        bool IsDone { get; }
        /// <summary>
        /// IsPreDone reports that the fetch itself has ended, while IsDone also stays true after
        /// the bundle has been taken out.
        /// </summary>
        bool IsPreDone { get; }
        AssetBundle LoadAssetBundle();
        void LoadAssetBundleAsync(System.Action<AssetBundle> onComplete, System.Action<System.Exception> onError);
        void Dispose();
        string Error { get; }
        float Progress { get; }
        /// <summary>
        /// ReportGlobalError and OnPause are hooks that a loader may ignore, as WWWAssetBundleLoad
        /// does.
        /// </summary>
        void ReportGlobalError(System.Exception ex);
        void OnPause(bool isPause);
    }
}
