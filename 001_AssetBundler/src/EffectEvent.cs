/*
 * Spawns effect prefabs by tag at configured transforms and keeps the spawned objects so that,
 * when clearOnDisable is set, disabling this component destroys them together.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class EffectEmit
{
	public string tag;
	public string prefabName;
	public Transform position;
}

public class EffectEvent : MonoBehaviour {
	public bool clearOnDisable;

	[SerializeField] List<EffectEmit> infoList = new List<EffectEmit> ();
	List<GameObject> effects = new List<GameObject> ();

	public void Emit(string tag)
	{
		// The first entry whose tag matches is used.
		var effectInfo = infoList.Find (info => info.tag == tag);

		Prefab effect = SharedPrefab.Find (effectInfo.prefabName);
		GameObject effectObject = Util.InstantiateTo(gameObject, effect);
		effectObject.transform.position = effectInfo.position.position;

		effects.Add (effectObject);
	}

	void Clear()
	{
		foreach (var effect in effects) {
			// Entries already destroyed elsewhere compare equal to null under Unity and are
			// skipped.
			if(effect != null)Destroy(effect); 
		}
		effects.Clear();
	}

	void OnDisable()
	{
		if (this.clearOnDisable) {
			this.Clear();
		}
	}
}
