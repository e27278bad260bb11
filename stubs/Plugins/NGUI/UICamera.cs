// Stand-in for NGUI's UICamera: marks a camera that sends UI events; it answers which camera sees a layer and keeps its input switches.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static List<UICamera> mList = new List<UICamera>();

	public bool useMouse = true;
	public bool useTouch = true;

	Camera mCam;

	internal Camera cachedCamera
	{
		get
		{
			if (mCam == null) mCam = GetComponent<Camera>();
			return mCam;
		}
	}

	/// <summary>
	/// The camera of the first enabled event camera.
	/// </summary>
	public static Camera mainCamera
	{
		get
		{
			foreach (var cam in mList)
			{
				if (cam != null && cam.enabled && cam.cachedCamera != null) return cam.cachedCamera;
			}
			return null;
		}
	}

	/// <summary>
	/// The camera that took the current event. Events are not raycast here, so that is the main event camera.
	/// </summary>
	public static Camera currentCamera { get { return mainCamera; } }

	/// <summary>
	/// The enabled event camera whose camera draws the layer.
	/// </summary>
	public static UICamera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		foreach (var cam in mList)
		{
			if (cam == null || !cam.enabled) continue;
			var c = cam.cachedCamera;
			if (c != null && (c.cullingMask & layerMask) != 0) return cam;
		}
		return null;
	}

	void OnEnable()
	{
		if (!mList.Contains(this)) mList.Add(this);
	}

	void OnDisable()
	{
		mList.Remove(this);
	}
}
