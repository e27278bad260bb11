/*
 * Serializable wrapper around a prefab GameObject that instantiates it on its own or under a
 * parent, optionally after clearing that parent. An implicit conversion lets it pass wherever a
 * UnityEngine.Object is expected.
 */
using UnityEngine;

[System.Serializable]
public class Prefab {
	[SerializeField] GameObject _gameObject;

	public Prefab(GameObject gameObject) {
		SetGameObject(gameObject);
	}

	public GameObject gameObject {
		get { return _gameObject; }
	}

	public void SetGameObject(GameObject gameObject) {
		_gameObject = gameObject;
	}

	public GameObject InstantiateTo(Transform parent) {
		return parent.gameObject.InstantiateTo(gameObject);
	}

	public T InstantiateTo<T>(Transform parent) where T : Component {
		return parent.gameObject.InstantiateTo<T>(gameObject);
	}

	public GameObject Instantiate() {
		return Object.Instantiate(gameObject) as GameObject;
	}

	public T Instantiate<T>() where T : Component {
		// GetComponent searches only the root of the new instance, so it yields null if T sits on
		// a child.
		return Instantiate().GetComponent<T>();
	}

	public T InstantiateClearTo<T>(Transform parent) where T : Component {
		parent.DeleteAllChildren();
		return InstantiateTo<T>(parent);
	}

	public static implicit operator Object(Prefab prefab) {
		return prefab.gameObject;
	}
}
