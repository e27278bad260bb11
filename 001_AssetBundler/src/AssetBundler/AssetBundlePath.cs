/*
 * Builds per-platform asset bundle paths under the root folder. On Android, Base is
 * "assetbundles/android" and Manifest is "assetbundles/android/android".
 */
using UnityEngine;

namespace AssetBundler{
  public class AssetBundlePath{
    public const string Root = "assetbundles/";
    public const string AssetExtention = "unity3d";
    public static string Base{
      get{return Root+GetPlatformName(Application.platform);}
    }
    public static string Manifest{
      get{return Base+"/"+GetPlatformName(Application.platform);}
    }

    private static string GetPlatformName(RuntimePlatform platform) {
      switch (platform) {
      case RuntimePlatform.Android:
        return "android";
      case RuntimePlatform.IPhonePlayer:
        return "ios";
      case RuntimePlatform.OSXPlayer:
        return "osx";
      case RuntimePlatform.WindowsPlayer:
        return "windows";
      default:
        // Other platforms, including the editor, get null. Base then becomes "assetbundles/" and
        // Manifest becomes "assetbundles//".
        return null;
      }
    }
  }
}
