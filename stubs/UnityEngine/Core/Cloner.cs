// Stand-in for Unity's Instantiate: copies a GameObject with children and components, references remapped into the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		// Unity's limit for nested serialized classes.
		const int MaxNesting = 7;

		static readonly Dictionary<Type, FieldInfo[]> s_AllFields = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Action<Transform> place)
		{
			if (ReferenceEquals(original, null) || !original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			var component = original as Component;
			var go = original as GameObject ?? (component != null ? component.gameObject : null);
			if (go == null)
			{
				var copy = (Object)Copy(original);
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject)
					Engine.CallByName(copy, "Awake", null, false);
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var root = CloneTree(go, map);
			root.name = go.name + "(Clone)";
			foreach (var pair in map.ToArray())
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map);
			if (parent != null)
				root.transform.SetParentNoNotify(parent, worldPositionStays);
			if (place != null)
				place(root.transform);
			Engine.ActivateTree(root);
			return component != null ? map[component] : root;
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name);
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.tag = source.tag;
			go.layer = source.layer;
			go.hideFlags = source.hideFlags;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.CopyLocal(source.transform);
			foreach (var c in source.m_Components)
			{
				if (c is Transform || !c.Exists)
					continue;
				map[c] = Engine.AttachCopy(go, c);
			}
			foreach (var child in source.transform.m_Children)
				CloneTree(child.gameObject, map).transform.SetParentNoNotify(go.transform, false);
			return go;
		}

		// Fields that a stand-in component keeps its state in (everything below Component's own).
		static FieldInfo[] AllFields(Type type)
		{
			lock (s_AllFields)
			{
				FieldInfo[] fields;
				if (s_AllFields.TryGetValue(type, out fields))
					return fields;
				var list = new List<FieldInfo>();
				for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
					list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsInitOnly));
				return s_AllFields[type] = list.ToArray();
			}
		}

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			var engineType = from.GetType().Assembly == typeof(Object).Assembly;
			var fields = engineType ? AllFields(from.GetType()) : SerializedFields.Of(from.GetType());
			foreach (var f in fields)
			{
				object value;
				if (TryCopy(f.GetValue(from), f.FieldType, map, 0, engineType, out value))
					f.SetValue(to, value);
			}
		}

		// Copies a serialized value: objects of the copied hierarchy are swapped for their copies,
		// arrays, lists and [Serializable] classes and structs are copied deep. False: Unity does not copy it.
		static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, int nesting, bool copyAll, out object result)
		{
			result = value;
			if (value == null)
				return true;
			var obj = value as Object;
			if (obj != null)
			{
				Object mapped;
				if (map.TryGetValue(obj, out mapped))
					result = mapped;
				return true;
			}
			var vt = value.GetType();
			// A [Serializable] struct of the game's is copied field by field as well (its boxed copy).
			if (SerializedFields.IsSerializableStruct(vt) && nesting < MaxNesting)
			{
				result = CopyFields(value, System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(value), map, nesting, copyAll);
				return true;
			}
			if (vt.IsValueType || value is string)
				return true;
			if (nesting >= MaxNesting)
				return copyAll;
			var array = value as Array;
			if (array != null && array.Rank == 1)
			{
				var copy = Array.CreateInstance(vt.GetElementType(), array.Length);
				for (var i = 0; i < array.Length; i++)
				{
					object e;
					if (TryCopy(array.GetValue(i), vt.GetElementType(), map, nesting + 1, copyAll, out e))
						copy.SetValue(e, i);
				}
				result = copy;
				return true;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(vt);
				var elementType = vt.GetGenericArguments()[0];
				foreach (var item in (IList)value)
				{
					object e;
					list.Add(TryCopy(item, elementType, map, nesting + 1, copyAll, out e) ? e : null);
				}
				result = list;
				return true;
			}
			// Unity's serializer copies a [Serializable] class without calling a constructor when it has no parameterless one.
			if (SerializedFields.IsSerializableClass(vt) || vt.IsClass && vt.IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate))
			{
				var copy = SerializedFields.IsSerializableClass(vt) ? Activator.CreateInstance(vt, true) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(vt);
				result = CopyFields(value, copy, map, nesting, copyAll);
				return true;
			}
			return copyAll;
		}

		// Copies each serialized field of value into copy (a struct's boxed copy is filled in place); returns copy.
		static object CopyFields(object value, object copy, Dictionary<Object, Object> map, int nesting, bool copyAll)
		{
			foreach (var f in SerializedFields.Of(value.GetType()))
			{
				object e;
				if (TryCopy(f.GetValue(value), f.FieldType, map, nesting + 1, copyAll, out e))
					f.SetValue(copy, e);
			}
			return copy;
		}

		// A copy of a non-scene object (ScriptableObject, asset): same field values, new identity.
		static object Copy(Object original)
		{
			var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
			copy.NewIdentity();
			return copy;
		}
	}
}
