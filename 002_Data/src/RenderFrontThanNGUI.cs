/*
 * Sets one render queue, 4000 unless set in the inspector, on this renderer and each direct
 * child's; deeper descendants are untouched, and every direct child needs a Renderer.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class RenderFrontThanNGUI : MonoBehaviour {

	[SerializeField]
	int _RenderQueue = 4000;
	private void Start() {
		var r = this.GetComponent<Renderer>();
		r.material.renderQueue = _RenderQueue;
		var self = this.transform;
		for(int i = 0; i < self.childCount; i++) {
			var child = self.GetChild (i).gameObject;
			r = child.GetComponent<Renderer> ();
			r.material.renderQueue = _RenderQueue;
		}
	}
}
