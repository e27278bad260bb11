/*
 * Base component that loads one asset of type T from assetPath through an AssetRequest and shows a
 * loading view while the request runs. LoadAsset releases the current asset, spawns the view,
 * disposes any earlier request and wires the progress, completion and error callbacks before
 * starting the new request. OnLoad and OnError both remove the view. Subclasses supply
 * ReleaseAsset, which also runs on destroy after the request is disposed.
 */
using System;
using UnityEngine;

namespace AssetBundler{
  public abstract class AbstractLoader<T> : MonoBehaviour
    where T : UnityEngine.Object {

    [SerializeField] private GameObject loadingViewPrefab;
    [SerializeField] protected string assetPath;
    [SerializeField] protected bool loadOnAwake;

    protected T asset;
    protected AssetRequest<T> assetRequest;
    protected AbstractLoadingView loading;
    protected abstract void ReleaseAsset();

    protected virtual void Awake() {
      if(loadOnAwake){LoadAsset();}
    }

    public string AssetPath{
      get{return assetPath;}
    }

    protected AbstractLoadingView Loading{
      get{return loading;}
      // Assigning here destroys the previous view's GameObject, so assigning null removes the
      // view.
      set {
        if (loading != null) {
          Destroy(loading.gameObject);
        }
        loading = value;
      }
    }

    public void Load(string path){
      this.assetPath = path;
      LoadAsset();
    }

		[ContextMenu("Load")]
    protected virtual void LoadAsset(){
      ReleaseAsset();
      // A null or empty path still releases the old asset, then returns, leaving no asset and no
      // request started.
      if(assetPath == null || assetPath == string.Empty){return;}

      //Instantiate Loading View
      InstantiateLoadingView();

      if(assetRequest != null){assetRequest.Dispose();}
      assetRequest = new AssetRequest<T>(assetPath);
      assetRequest.OnProgress = this.OnProgress;
      assetRequest.OnComplete = this.OnLoad;
      assetRequest.OnError = this.OnError;
      assetRequest.Load();
    }

    protected virtual void InstantiateLoadingView(){
      // The prefab must carry an AbstractLoadingView component for Loading to be set.
      var loadingViewObject = Instantiate(loadingViewPrefab, Vector3.zero, Quaternion.identity) as GameObject;
      Loading = loadingViewObject.GetComponent<AbstractLoadingView>();
      loading.transform.SetParent(transform);
    }

    protected virtual void OnProgress(float progress){
      if(Loading != null){
        Loading.OnProgress(progress);
      }
    }

    protected virtual void OnLoad(T asset){
      this.asset = asset;
      Loading = null;
    }

    protected virtual void OnError(Exception e){
      Loading = null;
    }

    void OnDestroy(){
      if(assetRequest != null){
        assetRequest.Dispose();
      }
      ReleaseAsset();
    }
  }
}
