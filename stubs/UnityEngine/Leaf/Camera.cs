// Stands in for UnityEngine.Camera: keeps its settings, draws nothing, and maps points between world, viewport and screen.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		float m_Aspect = -1f;

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0f);
		public RenderTexture targetTexture { get; set; }
		// The part of the screen it draws to, in viewport units.
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		// The first enabled camera tagged MainCamera.
		public static Camera main
		{
			get { return allCameras.FirstOrDefault(c => c.tag == "MainCamera"); }
		}

		// The enabled cameras on active objects, by depth.
		public static Camera[] allCameras
		{
			get { return FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).OrderBy(c => c.depth).ToArray(); }
		}

		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				Rect r = rect;
				float x0 = Mathf.Clamp01(r.xMin), x1 = Mathf.Clamp01(r.xMax), y0 = Mathf.Clamp01(r.yMin), y1 = Mathf.Clamp01(r.yMax);
				return new Rect(x0 * w, y0 * h, (x1 - x0) * w, (y1 - y0) * h);
			}
		}

		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		// Width over height of its pixel rectangle unless set.
		public float aspect
		{
			get
			{
				if (m_Aspect > 0f) return m_Aspect;
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
			set { m_Aspect = value; }
		}

		public void ResetAspect() { m_Aspect = -1f; }

		// Nothing is drawn.
		public void Render() { }

		public void CopyFrom(Camera other)
		{
			orthographic = other.orthographic;
			orthographicSize = other.orthographicSize;
			fieldOfView = other.fieldOfView;
			nearClipPlane = other.nearClipPlane;
			farClipPlane = other.farClipPlane;
			depth = other.depth;
			cullingMask = other.cullingMask;
			clearFlags = other.clearFlags;
			backgroundColor = other.backgroundColor;
			targetTexture = other.targetTexture;
			rect = other.rect;
			m_Aspect = other.m_Aspect;
			gameObject.layer = other.gameObject.layer;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}

		// The view looks along the transform's forward; its scale does not count.
		Vector3 ToView(Vector3 world)
		{
			return Quaternion.Inverse(transform.rotation) * (world - transform.position);
		}

		Vector3 FromView(Vector3 view)
		{
			return transform.position + transform.rotation * view;
		}

		// Half the width and height of the view at distance z.
		Vector2 HalfExtents(float z)
		{
			float halfHeight = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(halfHeight * aspect, halfHeight);
		}

		// x and y from 0 to 1 across the view, z the distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = ToView(position);
			Vector2 half = HalfExtents(v.z);
			if (half.x == 0f || half.y == 0f) return new Vector3(0.5f, 0.5f, v.z);
			return new Vector3((v.x / half.x + 1f) * 0.5f, (v.y / half.y + 1f) * 0.5f, v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfExtents(position.z);
			return FromView(new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z));
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		// Starts on the near plane; along the view for an orthographic camera, from the eye otherwise.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 vp = ScreenToViewportPoint(position);
			Vector3 start = ViewportToWorldPoint(new Vector3(vp.x, vp.y, nearClipPlane));
			if (orthographic) return new Ray(start, transform.rotation * Vector3.forward);
			return new Ray(start, start - transform.position);
		}
	}
}
