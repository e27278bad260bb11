/*
 * Base class for views that show the progress AbstractLoader reports.
 */
using UnityEngine;

namespace AssetBundler{
  public abstract class AbstractLoadingView : MonoBehaviour {
    public abstract void OnProgress(float progress);
  }
}
