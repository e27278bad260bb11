/*
 * Hands out GameObjects at a given position and rotation, reusing pooled transforms first and
 * instantiating the prefab only when the pool is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectRepository : MonoBehaviour {
	
	[SerializeField] private Prefab prefab;
	[SerializeField] private int preInstantiate;
	[SerializeField] private List<Transform> pool;

	/// <summary>
	/// "new"戦を参考に作った。使いかたは"new"みたいになる。
	/// </summary>
	public GameObject Instantiate(Vector3 position, Quaternion rotation) {
		if (pool.Count == 0) {
			return Instantiate(prefab.gameObject, position, rotation) as GameObject;
		}
		else {
			// The first pooled entry is taken, detached from its parent, placed and reactivated.
			Transform manager = this.pool[0];
			this.pool.RemoveAt(0);
			manager.parent = null;
			manager.position = position;
			manager.rotation = rotation;
			manager.gameObject.SetActive(true);
			return manager.gameObject;
		}
	}
}
