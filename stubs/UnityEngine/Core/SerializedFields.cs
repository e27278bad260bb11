// Stand-in for Unity's deserialization of scene and prefab data (not here): fills serialized fields that are null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class SerializedFields
	{
		// Levels of blank children: the added component's fields get them, and their components' fields.
		const int MaxDepth = 4;

		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		// The stand-ins' own components hold no scene data.
		static bool IsStandIn(Type declaring)
		{
			return s_StandIns.GetOrAdd(declaring.Assembly, asm => asm == typeof(Object).Assembly || asm.GetName().Name == "Plugins");
		}

		static readonly System.Collections.Concurrent.ConcurrentDictionary<Assembly, bool> s_StandIns = new System.Collections.Concurrent.ConcurrentDictionary<Assembly, bool>();

		// Public or [SerializeField] instance fields that Unity would serialize, the bases' ones included.
		internal static FieldInfo[] Of(Type type)
		{
			FieldInfo[] fields;
			lock (s_Fields)
			{
				if (s_Fields.TryGetValue(type, out fields))
					return fields;
			}
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || f.IsLiteral)
						continue;
					if (!f.IsPublic && !f.GetCustomAttributes(true).Any(a => a.GetType().FullName == "UnityEngine.SerializeField"))
						continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					list.Add(f);
				}
			}
			fields = list.ToArray();
			lock (s_Fields)
				s_Fields[type] = fields;
			return fields;
		}

		internal static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
				&& t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
				&& t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		// A [Serializable] struct of the game's (its boxed copy is filled and set back).
		internal static bool IsSerializableStruct(Type t)
		{
			return t.IsValueType && !t.IsPrimitive && !t.IsEnum && !IsStandIn(t) && t.IsDefined(typeof(SerializableAttribute), false);
		}

		internal static void Fill(Object target)
		{
			FillObject(target, target, 0);
		}

		// owner: the component (or ScriptableObject) whose GameObject gets the blank children.
		static void FillObject(object obj, Object owner, int nesting)
		{
			var component = owner as Component;
			var children = component != null && component.gameObject.m_FillDepth < MaxDepth;
			foreach (var f in Of(obj.GetType()))
			{
				if (IsStandIn(f.DeclaringType))
					continue;
				var ft = f.FieldType;
				var set = f.GetValue(obj);
				if (set != null)
				{
					if (nesting < MaxDepth)
						FillNested(set, ft, owner, nesting);
					if (IsSerializableStruct(ft))
						f.SetValue(obj, set);
					continue;
				}
				try
				{
					object value = null;
					if (ft == typeof(string))
						value = "";
					else if (ft.IsArray && ft.GetArrayRank() == 1)
						value = Array.CreateInstance(ft.GetElementType(), 0);
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
						value = Activator.CreateInstance(ft);
					else if (children && ft == typeof(GameObject))
						value = Child(component, f.Name).gameObject;
					else if (children && typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
					{
						var child = Child(component, f.Name);
						value = ft == typeof(Transform) ? child : child.gameObject.AddComponent(ft);
					}
					else if (IsSerializableClass(ft) && nesting < MaxDepth)
					{
						value = Activator.CreateInstance(ft, true);
						FillObject(value, owner, nesting + 1);
					}
					if (value != null)
						f.SetValue(obj, value);
				}
				catch (Exception e)
				{
					Engine.LogException(e);
				}
			}
		}

		// A [Serializable] value that its declaration created, a class, a struct or an array of classes or structs: its own
		// null fields are filled too.
		static void FillNested(object value, Type ft, Object owner, int nesting)
		{
			if (IsSerializableClass(ft) || IsSerializableStruct(ft))
			{
				FillObject(value, owner, nesting + 1);
				return;
			}
			var array = value as Array;
			if (array == null || array.Rank != 1)
				return;
			var et = ft.GetElementType();
			var serializable = !IsStandIn(et) && et.IsDefined(typeof(SerializableAttribute), false)
				&& (IsSerializableClass(et) || et.IsValueType && !et.IsPrimitive && !et.IsEnum);
			if (!serializable)
				return;
			for (var i = 0; i < array.Length; i++)
			{
				var element = array.GetValue(i);
				if (element == null)
					continue;
				FillObject(element, owner, nesting + 1);
				array.SetValue(element, i);
			}
		}

		static Transform Child(Component owner, string name)
		{
			var go = new GameObject(name);
			go.m_FillDepth = owner.gameObject.m_FillDepth + 1;
			go.layer = owner.gameObject.layer;
			go.transform.SetParentNoNotify(owner.transform, false);
			return go.transform;
		}
	}
}
