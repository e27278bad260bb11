/*
 * Shared template building for the control managers: a base prefab is instantiated under
 * prefabParent, configured by one settings component, deactivated, stripped of settings and
 * collider handlers, and wrapped as a new Prefab.
 */
using System;
using UnityEngine;

public class ControlManagerBase : MonoBehaviour {
	[SerializeField] protected Transform prefabParent = null;
	/// <summary>
	/// Name-plate height above the tile, in pixels.
	/// </summary>
	protected readonly Vector3 namePlateOffset = new Vector3(0, 80); //タイルからの高さ[px]

	/// <summary>
	/// Uses the first active settings component of type T found in the children; if none exists,
	/// Setup throws.
	/// </summary>
	protected Prefab GeneratePrefab<T>(string prefabName, Prefab basePrefab) where T : CharacterSettingsBase {
		var obj = basePrefab.InstantiateTo(this.prefabParent);
		obj.name = prefabName;
		var settings = obj.GetComponentInChildren<T>();
		settings.Setup();
		obj.SetActive(false);
		this.DeleteSettings(obj);
		return new Prefab (obj);
	}
	/// <summary>
	/// Picks the settings component by GameObject name among all components of type T, for bases
	/// that carry several.
	/// </summary>
	protected Prefab GeneratePrefab<T>(string prefabName, string settingsName, Prefab basePrefab) where T : CharacterSettingsBase {
		var obj = basePrefab.InstantiateTo(this.prefabParent);
		obj.name = prefabName;
		var settings = obj.GetComponentsInChildren<T>();
		var target = Array.Find(settings, s=>s.gameObject.name == settingsName);
		target.Setup();
		obj.SetActive(false);
		this.DeleteSettings(obj);
		return new Prefab (obj);
	}
	/// <summary>
	/// Includes inactive children. Destroy is deferred, so the removed objects still exist until
	/// the frame ends.
	/// </summary>
	protected void DeleteSettings(GameObject gameObj) {
		var settingObj = gameObj.transform.FindChild("Settings");
		if(settingObj != null){
			Destroy(settingObj.gameObject);
		}
		foreach(var settings in gameObj.GetComponentsInChildren<CharacterSettingsBase>(true)){
			Destroy(settings);
		}
		foreach(var colliderHandler in gameObj.GetComponentsInChildren<ColliderHandler>(true)){
			Destroy(colliderHandler);
		}
		foreach(var colliderHandler2D in gameObj.GetComponentsInChildren<Collider2DHandler>(true)){
			Destroy(colliderHandler2D);
		}
	}
}
