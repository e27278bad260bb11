/*
 * Asset listing UI prefabs, looked up by object name.
 */
using UnityEngine;

public class UIDB : ScriptableObject
{
	public GameObject[] uis;

	public GameObject Find (string name) {
		// Returns the first match; if none matches, it logs an error and returns null.
		var result = System.Array.Find(uis, (c) => c.name == name);
		if (result == null) {
			Debug.LogError ("Not found UI - " + name);
		}
		return result;
	}
}
