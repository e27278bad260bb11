// Stand-in for UnityEngine.GameObject: a named node that carries a Transform and components.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroyOnLoad;
		// A prefab or loaded asset: it is not in any scene, runs no life cycle and is only cloned.
		internal bool m_IsAsset;
		// How many levels of blank children for serialized fields this object is below a real one.
		internal int m_FillDepth;
		Transform m_Transform;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, Type.EmptyTypes)
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.Register(this);
			foreach (var t in components)
				AddComponent(t);
		}

		internal GameObject(string name, bool isAsset) : this(name)
		{
			m_IsAsset = isAsset;
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public SceneManagement.Scene scene
		{
			get
			{
				if (IsAssetTree)
					return default(SceneManagement.Scene);
				if (m_Transform.root.gameObject.m_DontDestroyOnLoad)
					return new SceneManagement.Scene("DontDestroyOnLoad");
				return SceneManagement.SceneManager.GetActiveScene();
			}
		}

		/// <summary>
		/// Any string is accepted as a tag in this stub, but Unity rejects a tag that is not
		/// defined in the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		/// <summary>
		/// Any int is stored as the layer here, while Unity takes only layers 0 to 31 and logs an
		/// error for any other value.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed)
					return false;
				for (var t = m_Transform; t != null; t = t.m_Parent)
				{
					var go = t.m_GameObject;
					if (!go.m_ActiveSelf || go.m_IsAsset)
						return false;
				}
				return true;
			}
		}

		internal bool IsAssetTree
		{
			get { return m_Transform.root.gameObject.m_IsAsset; }
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed)
				return;
			var before = Engine.CollectActivity(this);
			m_ActiveSelf = value;
			Engine.ApplyActivityChange(this, before);
		}

		// ---- components ----

		public Component AddComponent(Type componentType)
		{
			return Engine.AddComponent(this, componentType);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in m_Components)
				if (c.Exists && type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponent<T>()
		{
			var c = GetComponent(typeof(T));
			return c == null ? default(T) : (T)(object)c;
		}

		public Component[] GetComponents(Type type)
		{
			return m_Components.Where(c => c.Exists && type.IsInstanceOfType(c)).ToArray();
		}

		public T[] GetComponents<T>()
		{
			return m_Components.Where(c => c.Exists && c is T).Cast<T>().ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponents<T>());
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var c = GetComponentInChildren(typeof(T), includeInactive);
			return c == null ? default(T) : (T)(object)c;
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			CollectInChildren(this, type, includeInactive, list);
			return list.ToArray();
		}

		static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !go.activeInHierarchy && !go.IsAssetTree)
				return;
			if (!includeInactive && !go.m_ActiveSelf)
				return;
			foreach (var c in go.m_Components)
				if (c.Exists && type.IsInstanceOfType(c))
					list.Add(c);
			foreach (var child in go.m_Transform.m_Children.ToArray())
				CollectInChildren(child.m_GameObject, type, includeInactive, list);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			GetComponentsInChildren(false, results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponentsInChildren<T>(includeInactive));
		}

		public Component GetComponentInParent(Type type)
		{
			return GetComponentsInParent(type, false).FirstOrDefault();
		}

		public T GetComponentInParent<T>()
		{
			var c = GetComponentInParent(typeof(T));
			return c == null ? default(T) : (T)(object)c;
		}

		Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			for (var t = m_Transform; t != null; t = t.m_Parent)
			{
				var go = t.m_GameObject;
				if (!includeInactive && !go.activeInHierarchy && !go.IsAssetTree)
					continue;
				foreach (var c in go.m_Components)
					if (c.Exists && type.IsInstanceOfType(c))
						list.Add(c);
			}
			return list.ToArray();
		}

		// ---- messages ----

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, true);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, true);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			SendMessage(methodName, value, options == SendMessageOptions.RequireReceiver);
		}

		internal void SendMessage(string methodName, object value, bool requireReceiver)
		{
			if (!Engine.Send(this, methodName, value) && requireReceiver)
				Engine.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- find ----

		public static GameObject Find(string name)
		{
			if (name == null)
				return null;
			if (name.Contains("/"))
			{
				var rooted = name.StartsWith("/");
				var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (var root in Engine.SceneRoots())
				{
					if (root.name != parts[0] || !root.activeInHierarchy)
						continue;
					if (parts.Length == 1)
						return root;
					var t = root.transform.Find(parts[1]);
					if (t != null && t.gameObject.activeInHierarchy)
						return t.gameObject;
				}
				if (rooted)
					return null;
				foreach (var go in Engine.SceneObjects())
				{
					if (!go.activeInHierarchy || go.name != name.Split('/')[0])
						continue;
					var rest = name.Substring(name.IndexOf('/') + 1);
					var t = go.transform.Find(rest);
					if (t != null && t.gameObject.activeInHierarchy)
						return t.gameObject;
				}
				return null;
			}
			return Engine.SceneObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
		}

		internal override void OnDestroyInternal()
		{
			base.OnDestroyInternal();
			Engine.Unregister(this);
		}
	}
}
