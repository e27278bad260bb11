// Stands in for PoolManager's SpawnPool (namespace PathologicalGames): keeps despawned instances of its prefabs to spawn them again.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PathologicalGames
{
	public class SpawnPool : MonoBehaviour, IEnumerable<Transform>
	{
		// Registered in PoolManager.Pools under this name; empty: the object's name.
		public string poolName = "";

		// The prefabs this pool spawns, found by their names.
		public List<Transform> prefabs = new List<Transform>();

		// Kept with its instances across scene loads.
		public bool dontDestroyOnLoad;

		readonly List<Transform> spawned = new List<Transform>();
		readonly List<Transform> despawned = new List<Transform>();
		readonly Dictionary<Transform, string> prefabNames = new Dictionary<Transform, string>();

		void Awake()
		{
			if (string.IsNullOrEmpty(poolName))
			{
				poolName = gameObject.name.Replace("(Clone)", "");
			}
			SpawnPoolsDict.Register(this);
			if (dontDestroyOnLoad)
			{
				DontDestroyOnLoad(gameObject);
			}
		}

		void OnDestroy()
		{
			SpawnPoolsDict.Unregister(this);
		}

		public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot)
		{
			var instance = despawned.FirstOrDefault(t => t != null && prefabNames[t] == prefabName);
			if (instance != null)
			{
				despawned.Remove(instance);
				instance.position = pos;
				instance.rotation = rot;
				instance.gameObject.SetActive(true);
			}
			else
			{
				var prefab = prefabs.FirstOrDefault(p => p != null && p.name == prefabName);
				if (prefab == null)
				{
					Debug.LogError("SpawnPool " + poolName + " has no prefab " + prefabName);
					return null;
				}
				instance = Instantiate(prefab, pos, rot);
				instance.name = prefabName;
				instance.SetParent(transform);
				prefabNames[instance] = prefabName;
			}
			spawned.Add(instance);
			instance.gameObject.SendMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
			return instance;
		}

		public bool IsSpawned(Transform instance)
		{
			return spawned.Contains(instance);
		}

		public void Despawn(Transform instance, Transform parent)
		{
			if (!spawned.Remove(instance))
			{
				Debug.LogError("SpawnPool " + poolName + " did not spawn " + instance.name);
				return;
			}
			instance.SetParent(parent);
			instance.gameObject.SendMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
			instance.gameObject.SetActive(false);
			despawned.Add(instance);
		}

		// The spawned instances.
		public IEnumerator<Transform> GetEnumerator()
		{
			return spawned.ToList().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
