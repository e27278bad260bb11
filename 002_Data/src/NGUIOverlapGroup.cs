/*
 * Builds a tree of groups over the NGUI hierarchy so that alpha from NGUI components reaches the
 * overlap nodes beneath them. GetOrCreateBelongGroup walks up from a node to the nearest ancestor
 * holding a BaseUI, UIWidget or UIPanel. It attaches a group there, or a root group when no
 * further attach point exists above. Register links a node into this group and then re-links the
 * group into its own parent, so one call builds the chain upward. ApplyAlpha multiplies in the
 * component's alpha and passes the result to every registered child.
 */
using UnityEngine;
using System.Collections.Generic;

public class NGUIOverlapGroup : NGUIOverlapNode {
	// NGUIのWidgetと異なり、テクスチャのないパネルもOverlapGroupしたいので、注目しているコンポーネントをgameObjectに変更
	protected UIComponent component;
	protected Transform cachedTransform;

	private NGUIOverlapGroup parentGroup;
	protected List<NGUIOverlapNode> nodeList = new List<NGUIOverlapNode>();

	public NGUIOverlapGroup Parent {
		get {
			return parentGroup;
		}
	}

	public UIComponent Component {
		get {
			return component;
		}
	}

	public static NGUIOverlapGroup GetOrCreateBelongGroup(NGUIOverlapNode node) {
		UIComponent parentAttachPoint = FindParentAttachPoint(node.gameObject);
		if (parentAttachPoint == null) {
			return null;
		}

		// A group is created at most once per attach point; later callers reuse the existing
		// component.
		NGUIOverlapGroup group = parentAttachPoint.gameObject.GetComponent<NGUIOverlapGroup>();
		if (group == null) {
			// UIPanelでUIRootな親を発見できないならRootGroup
			if (FindParentAttachPoint(parentAttachPoint.gameObject) == null) {
				group = parentAttachPoint.gameObject.AddComponent<NGUIOverlapRootGroup>();
			} else {
				group = parentAttachPoint.gameObject.AddComponent<NGUIOverlapGroup>();
			}
			// Initialize must run before ApplyAlpha, which dereferences component.
			group.Initialize(parentAttachPoint);
		}
		return group;
	}

	public void Initialize(UIComponent component) {
		this.component = component;
		cachedTransform = transform;
	}

	void OnDestroy(){
		// Unregistering stops the parent from calling ApplyAlpha on a destroyed node.
		if (parentGroup != null) {
			parentGroup.Unregister(this);
		}
	}

	/// <summary>
	/// Returns null, meaning "no attach point", when the search reaches a UIRoot, a WindowUI, or
	/// the main panel of the enclosing WindowUI. The search starts at the object's parent, so the
	/// object itself is never chosen.
	/// </summary>
	static UIComponent FindParentAttachPoint(GameObject gameObj){
		UIComponent parentWidget = FindInParentComponent(gameObj);
		if (parentWidget == null) {
			return null;
		}
		if (parentWidget.gameObject == null) {
			return null;
		}
		if (parentWidget.gameObject.GetComponent<UIRoot> () != null) {
			return null;
		}
		if (parentWidget.gameObject.GetComponent<WindowUI> () != null) {
			return null;
		}
		UIPanel panel = parentWidget.gameObject.GetComponent<UIPanel>();
		if (panel != null) {
			WindowUI windowUI = FindInParents<WindowUI>(parentWidget.gameObject);
			if (windowUI != null && windowUI.MainPanel != null && windowUI.MainPanel == panel) {
				return null;
			}
		}
		return parentWidget;
	}

	public virtual void Register(NGUIOverlapNode node){
		// Contains keeps repeated registration from adding duplicates.
		if (!nodeList.Contains(node)) {
			nodeList.Add(node);
		}
		// 再登録する場合もあるがRegisterは軽量なので問題なしじゃねっていう
		if (parentGroup != null) {
			parentGroup.Unregister(this);
		}
		// The parent is recomputed on every call; the recursive Register climbs until
		// GetOrCreateBelongGroup returns null at the top.
		parentGroup = NGUIOverlapGroup.GetOrCreateBelongGroup(this);
		if (parentGroup != null) {
			parentGroup.Register(this);
		}
	}

	public void Unregister(NGUIOverlapNode node){
		nodeList.Remove(node);
	}

	public override void ApplyAlpha(float alpha){
		if (component.Enabled) {
			// A disabled component contributes no factor. For example, an incoming 0.5 with
			// component alpha 0.8 gives children 0.4.
			alpha *= component.Alpha;
		}
		for (int i = 0; i < nodeList.Count; i++) {
			nodeList [i].ApplyAlpha (alpha);
		}
	}
}
