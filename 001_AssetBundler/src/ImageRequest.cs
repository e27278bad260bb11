/*
 * Downloads an image through the cached HTTP request and hands the caller a Texture2D decoded from
 * the body.
 */
using System;
using UnityEngine;

public class ImageRequest : AssetHTTPRequest {

  public ImageRequest(Uri url, int width, int height, TextureFormat format = TextureFormat.ARGB32,
    Action<Texture2D> onSuccess = null, Action<ZaldeTia.HTTPErrorResponse> onError = null) : base(url) {
    EnableCache();
    this.onSuccess = res => {
      var texture = new Texture2D(width, height, format, false);
      // Unity's LoadImage resizes the texture to the decoded image's own size.
      texture.LoadImage(res.Data);
      if (onSuccess != null) onSuccess(texture);
    };
    this.onError = onError;
  }
}
