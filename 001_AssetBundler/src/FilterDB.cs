/*
 * Asset that lists filter prefabs and finds one by GameObject name or by the component type it
 * carries.
 */
using System.Collections.Generic;
using UnityEngine;

public class FilterDB : ScriptableObject {

	public List<GameObject> filters;

	public List<string> Names {
		get {
			List<string> names = new List<string>();
			foreach (GameObject f in filters) {
				names.Add(f.name);
			}
			return names;
		}
	}

	/// <summary>
	/// When no prefab matches, it logs an error and still wraps the null in a Prefab. Callers get
	/// no null check here.
	/// </summary>
	public Prefab Find(string name) {
		GameObject f = filters.Find(fi => fi.name == name);
		if (f == null) {
			Debug.LogError("Not found Filter - " + name);
		}
		return new Prefab(f);
	}

	public Prefab Find<T>() where T : FilterBase {
		// Returns the first prefab in list order that carries a T component.
		GameObject f = filters.Find(fi => fi.GetComponent<T>() != null);
		if (f == null) {
			Debug.LogError("Not found Filter - " + name);
		}
		return new Prefab(f);
	}
}
