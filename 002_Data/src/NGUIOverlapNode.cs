/*
 * Shared base for overlap groups and leaves. It holds the default render queue, per-instance
 * caches of component lookups keyed by transform, and UIComponent, which presents a BaseUI,
 * UIWidget or UIPanel through one interface. Static helpers search the ancestors of an object,
 * always starting at its parent. ApplyAlpha is the hook through which the group tree pushes alpha
 * down.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class NGUIOverlapNode : MonoBehaviour {
	protected const int defaultRenderQueue = 3000; // NGUI.RenderQueue.Defaultの値

	protected Dictionary<Transform, NGUIOverlapGroup> groupCache = new Dictionary<Transform, NGUIOverlapGroup> ();
	protected Dictionary<Transform, UIWidget> widgetCache = new Dictionary<Transform, UIWidget> ();
	protected Dictionary<Transform, UIPanel> panelCache = new Dictionary<Transform, UIPanel> ();

	/// <summary>
	/// A null lookup result is cached as well, so a component added later to an already-queried
	/// transform is not seen by this instance.
	/// </summary>
	protected T GetComponentOrCache<T> (Dictionary<Transform, T> cache, Transform t) where T : MonoBehaviour {
		if (!cache.ContainsKey (t)) {
			T c = t.GetComponent<T> ();
			cache.Add (t, c);
			return c;
		} else {
			return cache [t];
		}
	}

	/// <summary>
	/// Create sets exactly one of the three references, preferring BaseUI, then UIWidget, then
	/// UIPanel. The public constructor sets none and keeps only a GameObject.
	/// </summary>
	[System.Serializable]
	public class UIComponent {
		BaseUI baseUI;
		UIWidget widget;
		UIPanel panel;

		UIComponent () {
			baseUI = null;
			panel = null;
			widget = null;
		}
		public UIComponent (GameObject gameObject) : this () {
			_gameObject = gameObject;
		}

		GameObject _gameObject;

		public GameObject gameObject {
			get {
				// Resolved lazily from whichever reference is set, and kept once found.
				if (_gameObject == null) {
					if (baseUI != null) {
						_gameObject = baseUI.gameObject;
					} else if (widget != null) {
						_gameObject = widget.gameObject;
					} else if (panel != null) {
						_gameObject = panel.gameObject;
					}
				}
				return _gameObject;
			}
		}

		public static UIComponent Create (GameObject go) {
			var bui = go.GetComponent<BaseUI> ();
			if (bui != null) {
				return new UIComponent () { baseUI = bui };
			}
			var w = go.GetComponent<UIWidget> ();
			if (w != null) {
				return new UIComponent () { widget = w };
			}
			var p = go.GetComponent<UIPanel> ();
			if (p != null) {
				return new UIComponent () { panel = p };
			}
			return null;
		}

		public bool Enabled {
			get {
				// baseUIのEnabledはDepth設定をいじる都合テキストやボタンを内包している場合のみやっているっぽい。
				if (widget) {
					return widget.enabled;
				}
				if (panel) {
					return panel.enabled;
				}
				return true;
			}
		}

		public float Alpha {
			get {
				if (widget) {
					return widget.alpha;
				}
				if (panel) {
					return panel.alpha;
				}
				return 1;
			}
		}

		public bool HasNGUIRenderQueue {
			get {
				// A widget counts only once NGUI has given it a draw call; a panel counts whenever
				// it is enabled.
				if (widget && widget.enabled && widget.drawCall != null) {
					return true;
				}
				if (panel && panel.enabled) {
					return true;
				}
				return false;
			}
		}

		public int NGUIRenderQueue {
			get {
				if (HasNGUIRenderQueue) {
					if (widget) {
						return widget.drawCall.finalRenderQueue;
					}
					if (panel) {
						return panel.startingRenderQueue;
					}
				}
				// Falls back to 3000 when no queue is available.
				return defaultRenderQueue;
			}
		}
	}

	public static T FindInParents<T> (GameObject go) where T : MonoBehaviour {
		if (go == null) {
			return null as T;
		}
		T comp = null as T;
		// The update clause reads the component before stepping up, so the loop stops at the first
		// ancestor that has one.
		for (Transform t = go.transform.parent; t != null && comp == null; comp = t.gameObject.GetComponent<T> (), t = t.parent) {}
		return comp;
	}

	protected static UIComponent FindInParentComponent (GameObject go) {
		if (go == null) {
			return null;
		}
		UIComponent comp = null;
		// Same walk as FindInParents, stopping at the first ancestor for which Create returns a
		// component.
		for (Transform t = go.transform.parent; t != null && comp == null; comp = UIComponent.Create (t.gameObject), t = t.parent) {}
		return comp;
	}

	public virtual void ApplyAlpha (float alpha) {}
}
