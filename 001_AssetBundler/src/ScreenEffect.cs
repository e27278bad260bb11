/*
 * Camera post-process component that draws the screen through the current filter's material, or
 * copies it unchanged when there is none. Generate creates a filter from the FilterDB under this
 * object. ChangeFilter makes it current and destroys the GameObject of the previous filter. Start
 * disables the component, so nothing is drawn until a caller enables it.
 */
using UnityEngine;

public class ScreenEffect : MonoBehaviour {

	[SerializeField]
	FilterDB filterDB;

	FilterBase currentFilter;

	public T Generate<T>() where T : FilterBase {
		var p = filterDB.Find<T>();
		var filter = p.gameObject.GetComponent<FilterBase>();
		// Support is checked on the prefab, so no instance is made for an unusable shader. In that
		// case the method returns null.
		if (filter == null || !filter.IsSupported) {
			Debug.LogWarning("ScreenEffect: not supported effect. - " + p.gameObject.name);
			return null;
		}
		var f = p.InstantiateTo<T>(transform);
		// Gives the instance the prefab's own name.
		f.gameObject.name = p.gameObject.name;
		return f;
	}

	/// <summary>
	/// The old filter's GameObject is destroyed, so a replaced filter cannot be reused.
	/// </summary>
	public void ChangeFilter(FilterBase filter) {
		if (currentFilter != null) {
			Destroy(currentFilter.gameObject);
		}
		currentFilter = filter;
	}

	public void ClearFilter() {
		ChangeFilter(null);
	}

	void Start() {
		enabled = false;
	}

	void OnRenderImage(RenderTexture src, RenderTexture dest) {
		if (currentFilter != null) {
			Graphics.Blit(src, dest, currentFilter.GetAppliedMaterial(src));
		} else {
			Graphics.Blit(src, dest);
		}
	}

}
