/*
 * Abstract contract for an asset bundle manager. It covers setup against a base URL, loads and
 * downloads, cache queries and cleanup, busy counts and aborting. Generate creates a GameObject
 * named after T, keeps it across scene loads, hides it from the hierarchy, then adds a T to it and
 * returns it as the base type.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace AssetBundler{
  public abstract class AbstractManager:MonoBehaviour {
    public abstract void Initialize(Uri baseURL, Action<float> progress, Action complete, Action<Exception> error);
    public abstract bool IsReady{get;}
    public abstract bool IsBusy{get;}
    public abstract int BusyNum{get;}
    public abstract int BusySemaphoreNum{get;}
    public abstract void AbortAll();
    public abstract void LoadAsset<T> ( AssetRequest<T> request ) where T : UnityEngine.Object;
    public abstract void Download(DownloadRequest request);
    public abstract void UnloadAssetBundle ( string assetBundleName );
    public abstract bool IsCached ( string assetBundleName );
    public abstract Hash128 VersionHash ( string assetBundleName );
    public abstract void CleanCache ( Action complete );
    public abstract void ReportGlobalError ( Exception ex );

    public static AbstractManager Generate<T> () where T : AbstractManager {
      var managerObject = new GameObject(typeof(T).Name);
      GameObject.DontDestroyOnLoad(managerObject);
      managerObject.hideFlags = HideFlags.HideInHierarchy;
      return managerObject.AddComponent<T>();
    }
  }
}
