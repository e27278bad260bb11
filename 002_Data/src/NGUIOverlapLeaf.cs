/*
 * Gives a non-NGUI renderer hierarchy its own material copies so it can be drawn over NGUI. Each
 * frame it sets the render queue one above the NGUI element it sits on and, under a clipping
 * panel, pushes that panel's clip rectangle into the materials. Construction runs in Start or in
 * the first LateUpdate. It finds the UIRoot and the nearest clipping panel, hooks StyledText to
 * rebuild the cache, copies materials, and then registers in the group tree. The group tree later
 * delivers alpha through ApplyAlpha. Subclasses can shift the final queue through
 * AdjustRenderQueue.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class NGUIOverlapLeaf : NGUIOverlapNode {
	protected Transform cachedTransform;

	NGUIOverlapGroup belongGroup;
	protected bool isConstructed;
	protected List<Renderer> cachedRenderers = new List<Renderer> ();
	protected List<Material> cachedMaterials = new List<Material> ();
	protected bool isClip;
	protected UIPanel uiPanel;
	protected UIRoot uiRoot;

	/// <summary>
	/// Reset to 1 whenever the cache is rebuilt, so the next non-1 alpha is applied to the new
	/// materials.
	/// </summary>
	float cachedAlpha = 1;
	protected int cachedRenderQueue = 3000;
	Vector4 cachedClipRange = Vector4.zero;
	Vector4 cachedClipArgs = Vector4.zero;

	public int RenderQueue {
		get {
			return cachedRenderQueue;
		}
	}

	protected virtual void Awake () {
		cachedTransform = transform;
		ClearCache ();
	}

	protected virtual void Start () {
		if (!isConstructed) {
			Construct ();
		}
	}

	/// <summary>
	/// Order matters: uiPanel must be known before Cache picks clipping materials, and Cache must
	/// run before ConstructBranch, because registering with a root group immediately calls
	/// ApplyAlpha on the cached renderers.
	/// </summary>
	void Construct () {
		uiRoot = NGUITools.FindInParents<UIRoot>(gameObject);
		uiPanel = UIPanel.Find (cachedTransform);
		// overlap systemではテクスチャだけ差し替えるので、UIPanelは子供までしか検索しない
		while (uiPanel != null && uiPanel.hasClipping == false) {
			uiPanel = uiPanel.parentPanel;
		}
		RegisterStyledText ();
		Cache ();
		ConstructBranch ();
		isConstructed = true;
	}

	void ConstructBranch () {
		// tree構造を構築し、必要ならばgroupに登録される。
		if (belongGroup != null) {
			// Leaving the old group first keeps a rebuilt branch from leaving a stale entry
			// behind.
			belongGroup.Unregister(this);
		}
		belongGroup = NGUIOverlapGroup.GetOrCreateBelongGroup (this);
		if (belongGroup == null) {
			// group取得出来なかったのはレンダーキューのルート
			// グループはUIRootにつき1つな１番レンダーキューが低いもの。それに関連しないノードは生成せずルートとして扱う
			belongGroup = gameObject.GetComponent<NGUIOverlapRootGroup> ();
			if (belongGroup == null) {
				belongGroup = gameObject.AddComponent<NGUIOverlapRootGroup> ();
			}
			belongGroup.Initialize (new UIComponent (gameObject));
		}
		belongGroup.Register(this);
	}

	void RegisterStyledText () {
		List<StyledText> list = Util.GetAllComponents<StyledText> (gameObject);
		foreach (StyledText text in list) {
			// Assignment replaces whatever handler onApply held, so a text restyle rebuilds this
			// leaf's material cache.
			text.onApply = Cache;
		}
	}

	bool IsRegisteredStyledText () {
		List<StyledText> list = Util.GetAllComponents<StyledText> (gameObject);
		// True only when every StyledText has a handler, which is also the case when there are
		// none.
		return !list.Exists (t => {
			return t.onApply == null;
		});
	}

	void ClearCache () {
		cachedRenderers.Clear ();
		foreach (var m in cachedMaterials) {
			Destroy (m);
		}
		cachedMaterials.Clear ();
		cachedAlpha = 1;
		// After clearing, the queue reverts to 3000 so the next LateUpdate sees any computed queue
		// as a change.
		cachedRenderQueue = defaultRenderQueue;
		cachedClipRange = Vector4.zero;
		cachedClipArgs = Vector4.zero;
	}

	void Cache () {
		ClearCache ();
		cachedRenderers = Util.GetAllComponents<Renderer> (gameObject);
		// With no renderers, cachedMaterials stays empty and LateUpdate returns early.
		if (cachedRenderers.Count <= 0) {
			return;
		}
		if (uiPanel != null) {
			// NGUIがクリッピングしている
			isClip = true;
			var clipMat = SharedMaterial.Find ("sprite-ui-overlap-clipping");
			var textMat = SharedMaterial.Find ("sprite-ui-overlap-text-clipping");
			foreach (var r in cachedRenderers) {
				// Clipping path: one copy per renderer. SpriteRenderers get the sprite clipping
				// material and all others get the text clipping material, each with the current
				// material's properties copied in.
				var mat = new Material (r is SpriteRenderer ? clipMat : textMat);
				mat.CopyPropertiesFromMaterial (r.sharedMaterial);
				r.sharedMaterial = mat;
				cachedMaterials.Add (mat);
			}
		} else {
			// Non-clipping path: one copy per distinct shared material, so renderers that shared a
			// material keep sharing its copy. For example, three renderers using two materials
			// yield two copies.
			var sharedMatList = new List<Material> ();
			foreach (Renderer r in cachedRenderers) {
				if (sharedMatList.Contains (r.sharedMaterial)) {
					continue;
				}
				sharedMatList.Add (r.sharedMaterial);
			}
			foreach (Material sharedMat in sharedMatList) {
				var mat = new Material (sharedMat);
				foreach (Renderer r in cachedRenderers) {
					if (r.sharedMaterial != sharedMat) {
						continue;
					}
					r.sharedMaterial = mat;
				}
				cachedMaterials.Add (mat);
			}
		}
	}

	public override void ApplyAlpha (float alpha) {
		// Skipped when unchanged, so the per-frame push from the root group costs little.
		if (alpha == cachedAlpha) {
			return;
		}
		cachedAlpha = alpha;
		foreach (var r in cachedRenderers) {
			// Sprites take alpha through vertex color, while mesh renderers take it through each
			// material's color. Other renderer types are left untouched.
			if (r is SpriteRenderer) {
				var spriteRenderer = r as SpriteRenderer;
				var c = spriteRenderer.color;
				c.a = cachedAlpha;
				spriteRenderer.color = c;
			} else if (r is MeshRenderer) {
				var meshRenderer = r as MeshRenderer;
				foreach (var m in meshRenderer.sharedMaterials) {
					var c = m.color;
					c.a = cachedAlpha;
					m.color = c;
				}
			}
		}
	}

	protected virtual void LateUpdate () {
		if (!isConstructed) {
			Construct ();
		} else {
			// A StyledText without a handler, such as one added after construction, triggers
			// re-hooking and a full rebuild of the material cache.
			if (!IsRegisteredStyledText ()) {
				RegisterStyledText ();
				Cache ();
			}
		}
		if (cachedMaterials.Count <= 0) {
			return;
		}

		var changedRenderQueue = false;
		int newQueue = CalculateRenderQueue ();
		if (newQueue != cachedRenderQueue) {
			changedRenderQueue = true;
			cachedRenderQueue = newQueue;
		}

		var changedClip = false;
		if (isClip) {
			var newRange = CalculateClipRange ();
			var newArgs = CalculateClipArguments (newRange);
			if (newRange != cachedClipRange || newArgs != cachedClipArgs) {
				changedClip = true;
				cachedClipRange = newRange;
				cachedClipArgs = newArgs;
			}
		}

		// update material only once
		if (changedRenderQueue && changedClip) {
			for (int i = 0; i < cachedMaterials.Count; i++) {
				Material m = cachedMaterials [i];
				m.renderQueue = cachedRenderQueue;
				m.SetVector ("_ClipRange", cachedClipRange);
				m.SetVector ("_ClipArgs", cachedClipArgs);
			}
		} else {
			if (changedRenderQueue) {
				for (int i = 0; i < cachedMaterials.Count; i++) {
					cachedMaterials [i].renderQueue = cachedRenderQueue;
				}
			} else if (changedClip) {
				for (int i = 0; i < cachedMaterials.Count; i++) {
					Material m = cachedMaterials [i];
					m.SetVector ("_ClipRange", cachedClipRange);
					m.SetVector ("_ClipArgs", cachedClipArgs);
				}
			}
		}
	}

	/// <summary>
	/// Uses the first group, from belongGroup upward, whose component has an NGUI queue. Otherwise
	/// it walks the transforms above the topmost group toward the UIRoot, taking a group, a drawn
	/// widget or an enabled panel. The result is that base plus 1: a widget at finalRenderQueue
	/// 3005 gives 3006, and no match gives 3001.
	/// </summary>
	protected int CalculateRenderQueue () {
		int fromUIRoot = defaultRenderQueue;
		bool found = false;
		NGUIOverlapGroup root = belongGroup;
		for (NGUIOverlapGroup g = belongGroup; g != null; g = g.Parent) {
			root = g;
			if (!g.Component.HasNGUIRenderQueue) {
				continue;
			}
			fromUIRoot = g.Component.NGUIRenderQueue;
			found = true;
			break;
		}
		if (!found) {
			Transform rt = root.transform.parent;
			// The walk stops below the UIRoot; without a UIRoot it continues to the scene root.
			while (rt != null && (uiRoot == null || rt.gameObject != uiRoot.gameObject)) {
				var componentGroup = GetComponentOrCache (groupCache, rt);
				if (componentGroup != null && componentGroup.Component.HasNGUIRenderQueue) {
					fromUIRoot = componentGroup.Component.NGUIRenderQueue;
					break;
				}
				var widget = GetComponentOrCache (widgetCache, rt);
				if (widget != null && widget.enabled && widget.drawCall != null) {
					fromUIRoot = widget.drawCall.finalRenderQueue;
					break;
				}
				var panel = GetComponentOrCache (panelCache, rt);
				if (panel != null && panel.enabled) {
					fromUIRoot = panel.startingRenderQueue;
					break;
				}
				rt = rt.parent;
			}
		}
		fromUIRoot++;
		return AdjustRenderQueue (fromUIRoot);
	}

	protected virtual int AdjustRenderQueue (int before) {
		return before;
	}

	// NGUI compatible
	protected Vector4 CalculateClipRange () {
		// Local space of the panel's content
		Vector4 range = uiPanel.drawCallClipRange;
		// The clip centre is moved into world space. Its size is scaled by the panel's lossy scale
		// times ScreenAdjust, so with activeHeight 640 the factor is 320 times the lossy scale.
		Vector3 worldTransformed = uiPanel.cachedTransform.TransformPoint (new Vector3 (range.x, range.y));
		range.x = worldTransformed.x;
		range.y = worldTransformed.y;
		Vector3 lossyScale = ScreenAdjust () * uiPanel.cachedTransform.lossyScale;
		range.z = range.z * lossyScale.x;
		range.w = range.w * lossyScale.y;
		return range;
	}

	// NGUI compatible
	protected Vector4 CalculateClipArguments (Vector4 clipRange) {
		// A softness edge gives size = clip dimension / softness; for example, a width of 200 with
		// softness 20 gives 10. An axis with no softness stays at 1000.
		Vector2 size = new Vector2 (1000, 1000);
		Vector2 soft = uiPanel.clipSoftness;
		if (soft.x > 0f) {
			size.x = clipRange.z / soft.x;
		}
		if (soft.y > 0f) {
			size.y = clipRange.w / soft.y;
		}
		return new Vector4 (size.x, size.y, ScreenAdjust ());
	}

	protected float ScreenAdjust () {
		// Half the UIRoot's active height, or 320 when there is no UIRoot.
		return uiRoot != null ? uiRoot.activeHeight * 0.5f : 320f;
	}

	protected virtual void OnDestroy () {
		if (belongGroup != null) {
			belongGroup.Unregister (this);
		}

		foreach (var m in cachedMaterials) {
			// The copies belong to this leaf, so they are destroyed with it.
			DestroyImmediate (m);
		}
		cachedMaterials.Clear ();
	}
}
