/*
 * Creates a child GameObject holding an Android Java helper object and asks it for the advertising
 * ID, handing the result to a caller's callback. The Java call gets this object's name and
 * "OnCallback" as its reply target. With no Java object, the callback gets null at once.
 */
using UnityEngine;
using System;

public class AdIdentifier : MonoBehaviour{
  private AndroidJavaObject identifierJava;

  private Action<string> callback;

  public static AdIdentifier GenerateTo(GameObject parent){
    AdIdentifier obj = new GameObject("AdIdentifier").AddComponent<AdIdentifier>();
    // Normalize runs after parenting, so the local position, rotation and scale are reset relative
    // to the parent.
    obj.transform.parent = parent.transform;
    Normalize(obj.gameObject);
    obj.Init();
    return obj;
  }

  private static void Normalize(GameObject gameObj){
    Transform t = gameObj.transform;
    t.localPosition = Vector3.zero;
    t.localRotation = Quaternion.identity;
    t.localScale = Vector3.one;
  }

  private void Init(){
    identifierJava = new AndroidJavaObject ("jp.co.zaldetia.unity.adidentifier.AdIdentifier");
  }

  public void GetAdvertisingId(Action<string> callback){
    // Only the latest callback is kept. A second request made before the reply replaces the first
    // callback.
    this.callback = callback;
    if (identifierJava != null){
      identifierJava.Call ("getAdvertisingId", "AdIdentifier", "OnCallback");
      return;
    }
    OnCallback(null);
  }

  public void OnCallback(string advertisingId){
    if (this.callback != null){
      this.callback(advertisingId);
    }
  }
}
