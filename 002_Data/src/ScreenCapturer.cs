/*
 * Takes screenshots by cloning each chosen camera under this object and rendering the clones, in
 * list order, into one temporary render texture. The texture is read into a Texture2D at end of
 * frame. The result arrives through a promise and is destroyed one frame later, so callers must
 * use or copy it within that frame.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniRx;

public class ScreenCapturer : SingletonBehaviour<ScreenCapturer>
{
	const string ignoreCapture = "IgnoreCapture";

	// 砦のシーンのスクリーンショットを撮る
	public UniPromise.Promise<Texture2D> CaptureField(int ignoreLayer = 0) 
	{
		var targets = new List<Camera> ();
		targets.Add (SingletonBehaviour<IngameCamera>.Instance.Camera);

		return CaptureTargets (targets, Screen.width, Screen.height, ignoreLayer);
	}

	// canvas（UIカメラ）のスクリーンショットを撮る
	public UniPromise.Promise<Texture2D> CaptureUI(int ignoreLayer = 0) {
		var targets = new List<Camera> ();
		targets.Add (UICamera.currentCamera);
		return CaptureTargets (targets, Screen.width, Screen.height, ignoreLayer);
	}

	// 表示しているカメラ（canvas含む）のスクリーンショットを撮る
	public UniPromise.Promise<Texture2D> CaptureAll(int ignoreLayer = 0) {

		var targets = new List<Camera> ();
		foreach (var c in Camera.allCameras)
			targets.Add (c);

		return CaptureTargets(targets, Screen.width, Screen.height, ignoreLayer);
	}

	public UniPromise.Promise<Texture2D> CaptureTargets(List<Camera> targets, int width, int height, int ignoreLayer=0) {
		return CaptureTargets (targets, new Vector2(width, height), ignoreLayer);
	}

	public UniPromise.Promise<Texture2D> CaptureTargets(List<Camera> targets, Vector2 textureSize, int ignoreLayer=0) {

		// The IgnoreCapture layer is always masked out. If NameToLayer returns -1, the & 31 turns
		// it into layer 31. With ignoreLayer 0 and IgnoreCapture on layer 8, the mask is 256.
		ignoreLayer |= 1 << (LayerMask.NameToLayer (ignoreCapture) & 31);

		var deferred = new UniPromise.Deferred<Texture2D> ();
		Observable
			.FromCoroutine<Texture2D> (observer => Capture(observer, targets, textureSize, ignoreLayer))
			.Subscribe(deferred.Resolve);
		return deferred;
	}

	IEnumerator Capture(IObserver<Texture2D> observer, List<Camera> targets, Vector2 textureSize, int ignoreLayer) {
		// 元のサイズでRenderTextureとTexture2Dを生成
		var screenShot = new Texture2D( (int)textureSize.x, (int)textureSize.y, TextureFormat.RGB24, false );
		var renderTex = RenderTexture.GetTemporary ( screenShot.width, screenShot.height);

		// 勝手にクリアされないので手動でクリアする
		ClearRenderTexture (renderTex);

		// 対象のカメラ類をキャプチャ
		foreach (var target in targets) {
			// Disabled cameras, and cameras on inactive objects, are skipped and add nothing to
			// the image.
			if (!target.enabled)
				continue;
			if (!target.gameObject.activeInHierarchy)
				continue;

			// 撮影専用カメラを構築して、レンダリングして捨てる。
			var cam = CopyCamera (target);
			// Only the clone drops the ignored layers; the source camera keeps its own mask.
			cam.cullingMask &= ~ignoreLayer;
			RenderCamera (cam, renderTex);
		}

		yield return new WaitForEndOfFrame();

		ReadTexture(screenShot, renderTex);
		yield return null;	// Destroyが反映されるまで待つ
		// The clones are removed only after the pixels have been read.
		Util.DeleteAllChildren (transform);

		if (renderTex != null) {
			RenderTexture.ReleaseTemporary (renderTex);
		}
		DebugCopy (screenShot);

		observer.OnNext (screenShot);

		yield return null; // ここを動かすと、このコルーチンが
		// 呼んだものの外か中か分からんが、それがフリーズする

		GameObject.Destroy (screenShot);

	}

	void ClearRenderTexture (RenderTexture renderTex)
	{
		var cam = CopyCamera(SingletonBehaviour<IngameCamera>.Instance.Camera);
		// This copy of the in-game camera sits at x = 10000 with orthographic size 1 and renders a
		// tiny view. Its Color clear flags first fill the target with the copied camera's
		// background colour.
		cam.transform.position = new Vector3 (10000.0f, 0.0f);
		cam.clearFlags = CameraClearFlags.Color;
		cam.orthographicSize = 1;
		RenderCamera (cam, renderTex);
		GameObject.Destroy( cam.gameObject);
	}

	Camera CopyCamera (Camera targetCamera)
	{
		var camObj = new GameObject (targetCamera.gameObject.name);
		// Clones live under this object so that DeleteAllChildren can remove them after the
		// capture.
		camObj.transform.parent = this.transform;
		Util.Normalize (camObj.transform);
		var cam = camObj.AddComponent<Camera> ();
		cam.CopyFrom (targetCamera);

		return cam;
	}
		

	void RenderCamera(Camera cam, RenderTexture renderTex) {
		// The clone's previous target texture is restored after the render.
		var tmpTex = cam.targetTexture;
		cam.targetTexture = renderTex;
		cam.Render ();
		cam.targetTexture = tmpTex;
	}

	void ReadTexture(Texture2D screenShot, RenderTexture renderTex) {

		// The active render texture is swapped in for ReadPixels and put back afterwards.
		RenderTexture tmpActive = RenderTexture.active;
		RenderTexture.active = renderTex;
		screenShot.ReadPixels( new Rect( 0, 0, renderTex.width, renderTex.height ), 0, 0 );
		screenShot.Apply();
		RenderTexture.active = tmpActive;
	}


	public bool ShowTexture {
		get {
			return false;
		}
		set {
		}
	}

	void DebugCopy(Texture2D tex) {
	}
}
