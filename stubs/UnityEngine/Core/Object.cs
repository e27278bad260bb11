// Stand-in for UnityEngine.Object: the base of everything the engine owns (name, destroy, instantiate, find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceId;

		int m_InstanceId = System.Threading.Interlocked.Increment(ref s_NextInstanceId);
		string m_Name;
		internal bool m_Destroyed;
		internal bool m_DestroyPending;

		/// <summary>
		/// A destroyed object still gives its name here, but Unity throws a
		/// MissingReferenceException when the name of a destroyed object is read.
		/// </summary>
		public virtual string name
		{
			get { return m_Name ?? ""; }
			set { m_Name = value; }
		}

		public HideFlags hideFlags { get; set; }

		internal void NewIdentity()
		{
			m_InstanceId = System.Threading.Interlocked.Increment(ref s_NextInstanceId);
			m_Destroyed = false;
			m_DestroyPending = false;
		}

		internal bool Exists
		{
			get { return !m_Destroyed; }
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_Destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x), yNull = IsNull(y);
			if (xNull || yNull)
				return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		public override bool Equals(object other)
		{
			var o = other as Object;
			if (ReferenceEquals(o, null) && other != null)
				return false;
			return this == o;
		}

		public override int GetHashCode()
		{
			return m_InstanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// ---- destroy ----

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
				return;
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj))
				return;
			Engine.DestroyNow(obj);
		}

		// Called once when the object is destroyed (GameObject and Component override it).
		internal virtual void OnDestroyInternal()
		{
			m_Destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target))
				return;
			var go = target as GameObject ?? (target as Component)?.gameObject;
			// Here a component or child object marks its whole root to be kept across scene loads,
			// but Unity only accepts root objects, or components on them, and warns for any other.
			if (go != null)
				go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		// ---- instantiate ----

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null, false, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, null, false, t => { t.position = position; t.rotation = rotation; });
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, null, false, null);
		}

		// ---- find ----

		public static Object FindObjectOfType(Type type)
		{
			return Engine.FindObjects(type).FirstOrDefault();
		}

		// An array of the type asked for, as Unity gives.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = Engine.FindObjects(type).ToArray();
			var array = (Object[])Array.CreateInstance(type, found.Length);
			Array.Copy(found, array, found.Length);
			return array;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.FindObjects(typeof(T)).Cast<T>().ToArray();
		}
	}
}
