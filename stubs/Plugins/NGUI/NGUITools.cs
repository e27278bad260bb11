// Stand-in for NGUI's NGUITools: hierarchy helpers (parents, children, activity) and widget colliders.
using UnityEngine;

public static class NGUITools
{
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return go != null ? FindInParents<T>(go.transform) : null;
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (var t = trans; t != null; t = t.parent)
		{
			var comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>
	/// Makes a copy of the prefab as a child of the parent, placed at the parent's origin on the parent's layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			var t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	/// <summary>
	/// Widgets here look their panel up when asked and cache nothing, so a new parent needs no notice.
	/// </summary>
	public static void MarkParentAsChanged(GameObject go) { }

	/// <summary>
	/// Fits the object's box collider to its widget's rectangle (widgets here are centred on their object).
	/// </summary>
	public static void UpdateWidgetCollider(GameObject go)
	{
		if (go == null) return;
		var box = go.GetComponent<BoxCollider>();
		var widget = go.GetComponent<UIWidget>();
		if (box == null || widget == null) return;
		box.size = new Vector3(widget.width, widget.height, 0f);
	}
}
