/*
 * Top group of a tree: each LateUpdate, and whenever a node registers, it multiplies the alphas of
 * NGUI ancestors up to the UIRoot and pushes the product down through ApplyAlpha.
 */
using UnityEngine;

public class NGUIOverlapRootGroup : NGUIOverlapGroup {
	UIRoot uiRoot;

	void Start () {
		// Until Start runs, uiRoot is null and the alpha walk would continue to the scene root.
		uiRoot = NGUITools.FindInParents<UIRoot>(gameObject);
	}

	void LateUpdate () {
		// 色を適用するタイミングはノードの登録後でも問題ない
		ApplyAlpha (CalculateParentAlpha ());
	}

	public override void Register (NGUIOverlapNode node) {
		base.Register (node);
		ApplyAlpha (CalculateParentAlpha ());
	}

	// ノードに渡すアルファを計算
	float CalculateParentAlpha(){
		float alpha = 1;
		// At each transform, only one source counts, in the order group, then widget, then panel.
		// A widget at 0.5 under a panel at 0.8 gives 0.4.
		for (Transform t = cachedTransform.parent; t != null && (uiRoot == null || t.gameObject != uiRoot.gameObject); t = t.parent) {
			NGUIOverlapGroup group = GetComponentOrCache (groupCache, t);
			if (group != null && group.Component.Enabled) {
				alpha *= group.Component.Alpha;
			} else {
				UIWidget widget = GetComponentOrCache (widgetCache, t);
				if (widget != null && widget.enabled) {
					alpha *= widget.alpha;
				} else {
					UIPanel panel = GetComponentOrCache (panelCache, t);
					if (panel != null && panel.enabled) {
						alpha *= panel.alpha;
					}
				}
			}
		}
		return alpha;
	}
}
