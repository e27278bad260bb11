/*
 * Keeps field objects in a parent/child tree and keeps their sprite sorting order and local depth
 * consistent across it. A root object takes its order from its ground point. A child copies its
 * parent's order and takes a z depth from its height offset. SetOrderInLayer pushes each change
 * down to every child. Facing is the sign of local scale x, with FlipPart swapping sprites to
 * match, and the stored order also drives raycast priority.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;

public abstract class FieldObject : MonoBehaviour, IRaycasterPriority {

	protected const int priorityDelta = 10;

	/// <summary>
	/// Starts at -28000 in InitRender, the baseline RaycastPriority subtracts, so an object at that
	/// order scores zero.
	/// </summary>
	[SerializeField, ReadOnly] protected int sortingOrder;
	[SerializeField] protected List<SpriteRenderer> bgSprites = new List<SpriteRenderer>();
	[SerializeField] protected List<FlipPart> flipParts = new List<FlipPart>();

	protected FieldObject parent;
	protected List<FieldObject> children = new List<FieldObject>();
	/// <summary>
	/// SetOrderInLayer writes to every entry, so a subclass that filters this array (as Truck does)
	/// keeps those renderers out of the shared order.
	/// </summary>
	protected SpriteRenderer[] renderers;
	protected List<Collider> colliders = new List<Collider>();
	protected List<Collider2D> collider2ds = new List<Collider2D>();

	#region Events

	/// <summary>
	/// Pairs a renderer with one sprite per facing. SetFront and SetBack drive it.
	/// </summary>
	[System.Serializable]
	protected class FlipPart {
		public SpriteRenderer renderer;
		public Sprite positiveSprite;
		public Sprite negativeSprite;

		public FlipPart(DecoFacilityProperty.FlipPart part) {
			renderer = part.renderer;
			positiveSprite = part.positiveSprite;
			negativeSprite = part.negativeSprite;
		}

		public void SetPositive() {
			renderer.sprite = positiveSprite;
			renderer.flipX = false;
		}

		public void SetNegative() {
			renderer.sprite = negativeSprite;
			renderer.flipX = true;
		}
	}

	public virtual void Awake () {
		InitRender();
	}

	protected virtual void InitRender () {
		renderers = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
		sortingOrder = -28000;
	}

	/// <summary>
	/// Ties collider enablement to the visibility of the first active renderer that has a
	/// RendererEventHandler. Visible enables every cached collider and invisible disables them,
	/// after destroyed entries are pruned. It does nothing when both lists are empty, and it
	/// empties both when no such renderer exists.
	/// </summary>
	void UpdateRenderHandler () {
		colliders = colliders ?? GetComponentsInChildren<Collider>(true).ToList();
		collider2ds = collider2ds ?? GetComponentsInChildren<Collider2D>(true).ToList();
		if(colliders.Count() <= 0 && collider2ds.Count() <= 0) {
			return;
		}
		var availableRenderer = renderers
			.Where(r => r.gameObject.activeInHierarchy)
			.Where(r => r.GetComponent<RendererEventHandler>() != null)
			.FirstOrDefault();
		if(availableRenderer == null) {
			colliders.Clear();
			collider2ds.Clear();
			return;
		}
		var handler = availableRenderer.GetComponent<RendererEventHandler>();
		if(handler == null) {
			handler = availableRenderer.gameObject.AddComponent<RendererEventHandler>();
		}
		handler.onVisible = ()=> {
			colliders.RemoveAll(c => IsInvalidComponent(c));
			collider2ds.RemoveAll(c => IsInvalidComponent(c));
			foreach(var c in colliders) {
				c.SetEnabled(true, "Performance");
			}
			foreach(var c in collider2ds) {
				c.SetEnabled(true, "Performance");
			}
		};
		handler.onInVisible = ()=> {
			colliders.RemoveAll(c => IsInvalidComponent(c));
			collider2ds.RemoveAll(c => IsInvalidComponent(c));
			foreach(var c in colliders) {
				c.SetEnabled(false, "Performance");
			}
			foreach(var c in collider2ds) {
				c.SetEnabled(false, "Performance");
			}
		};
	}

	bool IsInvalidComponent (Component c) {
		if(c == null) {
			return true;
		}
		if(c.gameObject == null) {
			return true;
		}
		return false;
	}

	#endregion // OnEvents

	#region Hierarchy

	/// <summary>
	/// Detaching from any previous parent first keeps each object in at most one children list.
	/// Re-adding a current child removes it and appends it again, so no duplicate appears.
	/// </summary>
	public void AddChild (FieldObject fo) { 
		if(fo.parent != null){ 
			fo.parent.RemoveChild(fo); 
		} 
		fo.parent = this; 
		children.Add(fo); 
	}

	public void RemoveChild (FieldObject fo) { 
		if(children.Contains(fo)) { 
			fo.parent = null; 
			children.Remove(fo); 
		} 
	}

	public GridUV GetGridPoint () {
		return FarmRoot.Territory.Tiles.WorldToUV(this.transform.position);
	}

	public Vector3 SetGridPoint (GridUV uv) {
		this.transform.position = FarmRoot.Territory.Tiles.UVToWorld(uv);
		return this.transform.position;
	}

	#endregion // Hierarchy

	#region Intaractivities

	/// <summary>
	/// リタイア出来る全てのUIを閉じます
	/// </summary>
	public virtual void CloseAllRetainUI () {
	}

	public int OrderInLayer {
		get {
			return this.sortingOrder;
		}
	}

	/// <summary>
	/// Order offset from the -28000 baseline, scaled by priorityDelta. For example, order -27990
	/// gives 10 × 10 = 100.
	/// </summary>
	public virtual int RaycastPriority (List<GameObject> hitObjs) {
		return (OrderInLayer - -28000) * priorityDelta;
	}

	/// <summary>
	/// 撤去可能か？
	/// </summary>
	public virtual bool IsPutbackable () {
		return false;
	}

	public virtual void OnTap (bool isHome) {
	}

	/// <summary>
	/// タップ演出
	/// </summary>
	public void PlayTapAnimation () {
		// Any running tap effect is destroyed before a new one is added, so repeated taps restart
		// the shake instead of stacking components.
		var effect = this.gameObject.GetComponent<TapVibrateEffect>();
		if(effect != null) {
			effect.Destroy();
		}
		effect = this.gameObject.AddComponent<TapVibrateEffect>();
		effect.Play(SingletonBehaviour<FarmRoot>.Instance.TapEffectParameter, ()=> {
			effect.Destroy();
		});
	}

	#endregion // Intaractivities

	#region Orders

	/// <summary>
	/// Only the sign of scale x changes, so its magnitude is kept.
	/// </summary>
	public virtual void SetFront () {
		var s = this.transform.localScale;
		s.x = Mathf.Abs(s.x);
		this.transform.localScale = s;
		flipParts.ForEach(p => p.SetPositive());
	}
	
	public virtual void SetBack () {
		var s = this.transform.localScale;
		s.x = - Mathf.Abs(s.x);
		this.transform.localScale = s;
		flipParts.ForEach(p => p.SetNegative());
	}

	public virtual bool IsFront {
		get {
			return this.transform.localScale.x >= 0.0f;
		}
	}

	public virtual Vector3 GroundPoint {
		get {
			return transform.position;
		}
	}

	/// <summary>
	/// A root sits at depth 0. A child gets its depth from the parent's CalculateZ, so it sorts
	/// with the parent and is separated by z.
	/// </summary>
	protected virtual void UpdateOrders () {
		if(parent == null) {
			SetOrderInLayer(
				OrderInLayerManager.CalculateOrderInLayer(GroundPoint)
			);
			SetDepth(0.0f);
		} else {
			SetOrderInLayer(parent.OrderInLayer);
			SetDepth(parent.CalculateZ(this));
		}
	}

	/// <summary>
	/// A child at y 2.0 under a parent at y 0.5 gets z 1.5.
	/// </summary>
	public virtual float CalculateZ (FieldObject child) {
		var childPos = child.transform.position;
		return childPos.y - this.transform.position.y;
	}

	protected virtual void SetSortingLayer () {
		foreach(var r in renderers) {
			if(bgSprites.Contains(r)){
				r.sortingLayerName = "ProjectionToGround";
			}
		}
	}

	/// <summary>
	/// Returning early on an unchanged order also stops the recursion into children. A null child
	/// only logs a warning.
	/// </summary>
	public virtual void SetOrderInLayer (int order) {
		if(sortingOrder == order) {
			return;
		}
		sortingOrder = order;
		SetSortingLayer();
		foreach(var r in renderers) {
			r.sortingOrder= order;
		}
		foreach(var child in children) {
			if(child != null) {
				child.SetOrderInLayer(order);
			} else {
				Debug.LogWarning("Child is null!");
			}
		}
	}

	protected void SetDepth (float depth) {
		if(depth == transform.localPosition.z) {
			return;
		}
		var p = transform.localPosition;
		p.z = depth;
		transform.localPosition = p;
	}

	#endregion // Orders

	#region UI

	/// <summary>
	/// Collider2D bounds relative to the transform, with y negated. For position (0,0), center
	/// (0,1) and extents (1,1), the corner (-1,-2) becomes (-1,2) with size (2,2). Without a
	/// Collider2D the rect is all zeros.
	/// </summary>
	Rect RectForUIOffset {
		get {
			var col = this.GetComponent<Collider2D>();
			if(col != null) {
				var b = col.bounds;
				var delta = this.transform.position - b.center;
				var pos = (Vector2)(delta - b.extents);
				pos.y *= -1;
				return new Rect(pos.x, pos.y, b.size.x, b.size.y);
			} else {
				return new Rect(0.0f, 0.0f, 0.0f, 0.0f);
			}
		}
	}

	/// <summary>
	/// Moves a quarter of the size in from the corner, so the rect (-1,2,2,2) gives (-0.5,1.5).
	/// </summary>
	public virtual Vector3 ToolTipPosition () {
		var rect = RectForUIOffset;
		var offset = rect.size;
		offset *= 0.25f;
		return (Vector3)new Vector2(rect.x + offset.x, rect.y - offset.y);
	}

	/// <summary>
	/// Centre of the rect with x negated, so the rect (-1,2,2,2) gives (0,1).
	/// </summary>
	public Vector3 IndicatorPosition () {
		var rect = RectForUIOffset;
		return new Vector3(-1.0f * (rect.x + (rect.width / 2.0f)), rect.y - (rect.height / 2.0f));
	}

	#endregion // UI

	#region Destroy

	/// <summary>
	/// Leaving the parent's list keeps SetOrderInLayer from iterating a destroyed child.
	/// </summary>
	void OnDestroy () {
		if(parent != null) {
			parent.RemoveChild(this);
		}
	}

	#endregion // Destroy

	/// <summary>
	/// Overriding GroundPoint also moves where this popup appears.
	/// </summary>
	public virtual void NoticeFieldMessage(string msg) {
		SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessage(msg, GroundPoint, SeType.Normal);
	}
}
