/*
 * Renders a 400x300 PNG thumbnail of a farm layout through a given camera. It stores the file per
 * user code and layout number under a "layout" folder in internal files, and also loads and copies
 * those files. Save matches the thumbnail camera's zoom to the in-game camera and keeps its view
 * inside the farm's move area. It also enables the camera for the capture and restores its earlier
 * enabled state afterwards.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using ZaldeTia.UnityDataPath;
using UniRx;
using UniPromise;

public class LayoutThumbnail
{
    const int width = 400;
    const int height = 300;
    const float minCameraSize = 250f; // 適当に調整済み
    const float maxCameraSize = 1000f; // 適当に調整済み

    Camera target;

    public LayoutThumbnail(Camera target)
    {
        this.target = target;
    }

    public Promise<Unit> Save(int layoutNumber, Vector3 position)
    {
        var deferred = new Deferred<Unit>();

        var ingameCamera = SingletonBehaviour<IngameCamera>.Instance;
        // t is the in-game camera's relative zoom. A size halfway between its min and max gives t
        // = 0.5, so the thumbnail camera's size becomes 625.
        var t = Mathf.InverseLerp(ingameCamera.MinSize, ingameCamera.MaxSize, ingameCamera.CurrentSize);
        target.orthographicSize = Mathf.Lerp(minCameraSize, maxCameraSize, t);
        var viewSize = CameraUtil.ViewSize(target);
        var areaBounds = SingletonBehaviour<FarmRoot>.Instance.MoveArea.bounds;
        target.transform.position = CameraUtil.AdjustInBounds(position, viewSize, areaBounds);

        // The original enabled state is kept so that a disabled camera can still be captured and
        // then switched back in the first Done.
        var enabled = target.enabled;
        target.enabled = true;

        List<Camera> cameras = new List<Camera>() { target };

        SingletonBehaviour<ScreenCapturer>.Instance.CaptureTargets(cameras, width, height, 0)
            .Done(_ => {
                target.enabled = enabled;
            })
            .Done(_ => Directory.CreateDirectory(DirPath()))
                .Done(texture => File.WriteAllBytes(ThumbnailPath(layoutNumber), texture.EncodeToPNG()))
                .Done(_ => Debug.Log("Thumnail saved: " + ThumbnailPath(layoutNumber)))
            .Done(_ => deferred.Resolve(Unit.Default))
            .Fail(deferred.Reject);

        return deferred;
    }

    public Promise<Texture2D> Load(int layoutNumber)
    {
        var path = ThumbnailPath(layoutNumber);
        var texture = new Texture2D(width, height, TextureFormat.RGB24, false);

        var deferred = new Deferred<Texture2D>();

        IODispatcher.Instance.ReadByteData(path)
            .Done(data => texture.LoadImage(data))
            .Done(_ => deferred.Resolve(texture))
            .Fail(deferred.Reject);

        return deferred;
    }

    public Promise<Unit> Copy(int fromNumber, int toNumber)
    {
        var fromPath = ThumbnailPath(fromNumber);
        var toPath = ThumbnailPath(toNumber);

        if (File.Exists(fromPath))
        {
            // An existing thumbnail at the target number is overwritten.
            File.Copy(fromPath, toPath, true);
        }

        // The copy runs synchronously, so an already-resolved promise is returned; a missing
        // source file copies nothing but still resolves.
        return new ResolvedPromise<Unit>(Unit.Default);
    }

    string ThumbnailPath(int layoutNumber)
    {
        return DirPath() + "/" + Filename(layoutNumber);
    }

    string DirPath()
    {
        return DataPath.InternalFilesPath + "/" + "layout";
    }

    string Filename(int layoutNumber)
    {
        // The user code is part of the name, so different users on one device keep separate
        // thumbnails for the same layout number.
        return string.Format("layout_thumbnail_{0}_{1}.png", Game.User.UserCode, layoutNumber);
    }
}
