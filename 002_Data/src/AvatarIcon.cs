/*
 * Holds one avatar icon texture with a manual reference count. Retain and Release track users, and
 * the texture is destroyed once the count drops to zero or below. Assigning Texture destroys any
 * earlier texture first and then fires OnReady.
 */
using UnityEngine;
using System;


[Serializable]
public class AvatarIcon
{
    public const int Width = 92;
    public const int Height = 112;

    private Texture2D texture;
    private int refCount;

    public Action OnReady;

    public Texture2D Texture
    {
        get { return texture; }
        set
        {
            ReleaseTexture();
            texture = value;
            if (OnReady != null)
            {
                OnReady();
            }
        }
    }

    public bool IsReady
    {
        get
        {
            return (texture != null);
        }
    }

    private void ReleaseTexture()
    {
        if (texture == null)
        {
            return;
        }

        // UV情報のkeepAddressが遅れて呼ばれるタイミングがあるようなので、少しウエイトをおいて破棄する
        GameObject.Destroy(texture, 0.1f);
        texture = null;
    }

    public void Retain()
    {
        refCount++;
    }

    public void Release()
    {
        refCount--;
        // Release does not require a prior Retain: on a fresh icon one Release takes the count
        // from 0 to -1 and still frees the texture.
        if (refCount <= 0)
        {
            ReleaseTexture();
        }
    }
}
