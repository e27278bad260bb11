// Stand-in for NGUI's UIPanel: groups widgets with a depth, alpha, render queue and clip region; it draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	public enum RenderQueue
	{
		Automatic,
		StartAt,
		Explicit,
	}

	/// <summary>
	/// Every enabled panel.
	/// </summary>
	public static List<UIPanel> list = new List<UIPanel>();

	public RenderQueue renderQueue = RenderQueue.Automatic;
	public int startingRenderQueue = 3000;

	/// <summary>
	/// The sorting order of the panel's draw calls among the renderers.
	/// </summary>
	public int sortingOrder = 0;

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	/// <summary>
	/// One more than the highest depth of the enabled panels.
	/// </summary>
	public static int nextUnusedDepth
	{
		get
		{
			int highest = int.MinValue;
			foreach (var panel in list) highest = Mathf.Max(highest, panel.depth);
			return highest == int.MinValue ? 0 : highest + 1;
		}
	}

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	public bool hasClipping { get { return mClipping == UIDrawCall.Clipping.SoftClip; } }

	/// <summary>
	/// The clip rectangle in the panel's space: centre in x and y, size in z and w.
	/// </summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	/// <summary>
	/// How far the clip rectangle has been moved from its base, as a scroll view moves it.
	/// </summary>
	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { mClipSoftness = value; }
	}

	/// <summary>
	/// The clip rectangle moved by the clip offset; without clipping, the window moved by it.
	/// </summary>
	internal Vector4 finalClipRegion
	{
		get
		{
			if (mClipping == UIDrawCall.Clipping.None)
			{
				var size = GetWindowSize();
				return new Vector4(mClipOffset.x, mClipOffset.y, size.x, size.y);
			}
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
		}
	}

	/// <summary>
	/// The final clip rectangle as centre and half size.
	/// </summary>
	public Vector4 drawCallClipRange
	{
		get
		{
			var cr = finalClipRegion;
			cr.z *= 0.5f;
			cr.w *= 0.5f;
			return cr;
		}
	}

	/// <summary>
	/// The size of the screen in the units of the UI root above the panel.
	/// </summary>
	public Vector2 GetWindowSize()
	{
		var size = new Vector2(Screen.width, Screen.height);
		var root = NGUITools.FindInParents<UIRoot>(cachedTransform);
		if (root != null && Screen.height > 0) size *= (float)root.activeHeight / Screen.height;
		return size;
	}

	public Vector2 GetViewSize()
	{
		var cr = finalClipRegion;
		return new Vector2(cr.z, cr.w);
	}

	/// <summary>
	/// The closest panel above this one.
	/// </summary>
	public UIPanel parentPanel
	{
		get { return cachedTransform.parent != null ? Find(cachedTransform.parent) : null; }
	}

	/// <summary>
	/// The panel on the transform or on its closest parent that has one.
	/// </summary>
	public static UIPanel Find(Transform trans)
	{
		return NGUITools.FindInParents<UIPanel>(trans);
	}

	public override void SetRect(float x, float y, float width, float height)
	{
		mClipRange = new Vector4(x + width * 0.5f, y + height * 0.5f, width, height);
	}

	/// <summary>
	/// Nothing is drawn here, so there are no draw calls to rebuild.
	/// </summary>
	public void Refresh() { }

	void OnEnable()
	{
		if (!list.Contains(this)) list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}
}
