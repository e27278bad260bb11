/*
 * At start, sorts a particle renderer either on its own layer above everything or just above its
 * containing NGUI panel; Apply can be re-run.
 */
using UnityEngine;

public class ParticleSortingLayer : MonoBehaviour {
	[SerializeField]
	SortingType sortingType;

	private void Start() {
		Apply ();
	}

	public void Apply() {
		if (this.sortingType == SortingType.TopOfThisUI) {
			SettingTopOfThisUI ();
		} else {
			SettingTopOfAll();
		}
	}

	void SettingTopOfAll() {
		var r = GetComponent<Renderer>();
		r.sortingLayerName = "Particle";
		r.sortingOrder = 1;
	}

	void SettingTopOfThisUI() {
		var panel = this.FindMainPanelInParents ();
		if (panel != null) {
			const int QUEUE = 99;
			var r = this.GetComponent<Renderer> ();
			r.sortingLayerName = "Default";
			r.sortingOrder = 0;
			// Places the renderer 99 queue slots after the panel's starting queue, so 3000 becomes
			// 3099.
			r.material.renderQueue = panel.startingRenderQueue + QUEUE;
		}
	}

	UIPanel FindMainPanelInParents() {
		var panel = NGUITools.FindInParents<UIPanel> (this.gameObject);
		// Walks up to the nearest UIPanel named MainPanel, stopping at a panel with no parent; if
		// neither is found the result is null and nothing is changed.
		while (panel != null) {
			var parent = panel.transform.parent;
			if (parent == null || panel.gameObject.name == "MainPanel") {
				break;
			}
			panel = NGUITools.FindInParents<UIPanel> (parent.gameObject);
		}

		return panel;
	}

	enum SortingType {
		TopOfAll = 0,
		TopOfThisUI
	}
}
