// Stand-in for NGUI's UIRect: the base of widgets and panels, with alpha, a cached transform and anchors to other transforms.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>
	/// One edge's anchor: the edge sits at the given fraction of the target's extent plus an offset.
	/// </summary>
	[System.Serializable]
	public class AnchorPoint
	{
		[SerializeField] internal Transform target;
		[SerializeField] internal float relative = 0f;
		[SerializeField] internal int absolute = 0;

		AnchorPoint() { }

		internal AnchorPoint(float relative)
		{
			this.relative = relative;
		}

		public void Set(Transform target, float relative, float absolute)
		{
			this.target = target;
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	internal AnchorPoint bottomAnchor = new AnchorPoint(0f);
	internal AnchorPoint topAnchor = new AnchorPoint(1f);

	Transform mTrans;

	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null) mTrans = transform;
			return mTrans;
		}
	}

	public abstract float alpha { get; set; }

	public abstract void SetRect(float x, float y, float width, float height);

	/// <summary>
	/// Nothing about the anchor targets is cached here, so there is nothing to reset.
	/// </summary>
	public void ResetAnchors() { }

	/// <summary>
	/// Moves and sizes the rectangle to its anchors.
	/// </summary>
	public void UpdateAnchors()
	{
		OnAnchor();
	}

	protected virtual void OnAnchor() { }
}
