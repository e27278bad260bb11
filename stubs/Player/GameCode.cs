// Stand-in for what the game's prefab files held, as its code shows it: reads the game's compiled code (IL) for the
// component classes that the code asks of the object in a field, so that the scene builder can put them there.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// What the game's code asks of a field's object: field.GetComponent&lt;T&gt;() (through .gameObject or a list's
	/// item too), Util.InstantiateTo&lt;T&gt;(parent, field), field.InstantiateTo&lt;T&gt;(parent), field.Instantiate&lt;T&gt;(),
	/// UIManager.GenerateUI&lt;T&gt;(field), Instantiate(field).GetComponent&lt;T&gt;() (these four make copies: the field holds
	/// a prefab), and a field of an abstract class read as one of its subclasses (field as T, (T)field, also through a
	/// property that returns the field).
	/// </summary>
	public static class GameCode
	{
		public class Ask
		{
			public Type Asker;
			public Type Component;
			public bool Instantiated;
			public bool Cast;
		}

		static readonly string[] GenericCalls = { "GetComponent", "GetComponentInChildren", "InstantiateTo", "Instantiate", "GenerateUI" };

		static readonly Dictionary<short, OpCode> OpCodesByValue = typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static)
			.Select(f => (OpCode)f.GetValue(null)).ToDictionary(o => o.Value);

		static Dictionary<string, List<Ask>> asks;

		/// <summary>
		/// The asks of the code that runs on an owner of that class (its own and its base classes', and other classes').
		/// </summary>
		public static IEnumerable<Ask> AsksOf(FieldInfo field, Type ownerType)
		{
			// Only what a scene or prefab file sets: public fields and [SerializeField] ones.
			if (field.IsInitOnly || field.IsNotSerialized || !field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
				return Enumerable.Empty<Ask>();
			if (asks == null)
				asks = Read(typeof(BaseUI).Assembly);
			List<Ask> found;
			if (!asks.TryGetValue(Key(field), out found))
				return Enumerable.Empty<Ask>();
			var declaring = Definition(field.DeclaringType);
			return found.Where(a => !IsIn(a.Asker, declaring) || a.Asker.IsAssignableFrom(ownerType));
		}

		static bool IsIn(Type type, Type baseDefinition)
		{
			for (var t = type; t != null; t = t.BaseType)
				if (Definition(t) == baseDefinition)
					return true;
			return false;
		}

		static Type Definition(Type type)
		{
			return type.IsGenericType ? type.GetGenericTypeDefinition() : type;
		}

		static string Key(FieldInfo field)
		{
			return Definition(field.DeclaringType).FullName + "." + field.Name;
		}

		// GameObject, Prefab and component fields, and lists and arrays of them.
		static bool HoldsObjects(Type type)
		{
			if (type.IsArray)
				type = type.GetElementType();
			else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				type = type.GetGenericArguments()[0];
			return type == typeof(GameObject) || type == typeof(Prefab) || typeof(Component).IsAssignableFrom(type);
		}

		static Dictionary<string, List<Ask>> Read(Assembly assembly)
		{
			var result = new Dictionary<string, List<Ask>>();
			Type[] types;
			try { types = assembly.GetTypes(); }
			catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
			foreach (var type in types)
				foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Cast<MethodBase>().Concat(type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)))
					Read(method, Asker(type), result);
			return result;
		}

		// The class whose code it is: a lambda's or an iterator's class is the one it is written in.
		static Type Asker(Type type)
		{
			while (type.DeclaringType != null && type.IsDefined(typeof(CompilerGeneratedAttribute), false))
				type = type.DeclaringType;
			return type;
		}

		// A value on the evaluation stack: the field whose object it is (or null), and whether it is a copy of that object.
		class Value
		{
			public FieldInfo Field;
			public bool Instantiated;
		}

		// Follows the values on the stack through a method's code: loads of fields, the calls that pass a field's object on
		// (.gameObject, .transform, a list's item, Instantiate), and the calls that ask it for a component.
		static void Read(MethodBase method, Type asker, Dictionary<string, List<Ask>> result)
		{
			byte[] il;
			try
			{
				var body = method.GetMethodBody();
				if (body == null)
					return;
				il = body.GetILAsByteArray();
			}
			catch (Exception) { return; }
			var typeArgs = method.DeclaringType.IsGenericType ? method.DeclaringType.GetGenericArguments() : null;
			var methodArgs = method.IsGenericMethod ? method.GetGenericArguments() : null;
			var stack = new List<Value>();
			Func<Value> pop = () =>
			{
				if (stack.Count == 0)
					return new Value();
				var top = stack[stack.Count - 1];
				stack.RemoveAt(stack.Count - 1);
				return top;
			};
			for (var i = 0; i < il.Length;)
			{
				OpCode op;
				short code = il[i] == 0xFE && i + 1 < il.Length ? (short)(0xFE00 | il[i + 1]) : il[i];
				if (!OpCodesByValue.TryGetValue(code, out op))
					return;
				i += op.Size;
				var token = op.OperandType == OperandType.InlineNone || i + 4 > il.Length ? 0 : BitConverter.ToInt32(il, i);
				i += OperandSize(op, il, i);
				if (op == OpCodes.Ldfld || op == OpCodes.Ldflda || op == OpCodes.Ldsfld || op == OpCodes.Ldsflda)
				{
					if (op == OpCodes.Ldfld || op == OpCodes.Ldflda)
						pop();
					var field = Resolve(() => method.Module.ResolveField(token, typeArgs, methodArgs));
					stack.Add(new Value { Field = field != null && HoldsObjects(field.FieldType) ? field : null });
				}
				else if (op == OpCodes.Call || op == OpCodes.Callvirt || op == OpCodes.Newobj)
				{
					var called = Resolve(() => method.Module.ResolveMethod(token, typeArgs, methodArgs));
					if (called == null)
					{
						stack.Clear();
						continue;
					}
					var count = called.GetParameters().Length + (called.IsStatic || op == OpCodes.Newobj ? 0 : 1);
					var args = Enumerable.Range(0, count).Select(_ => pop()).Reverse().ToArray();
					var info = called as MethodInfo;
					if (info == null || info.ReturnType == typeof(void))
					{
						if (op == OpCodes.Newobj)
							stack.Add(new Value());
						continue;
					}
					// The object that the call reads: its first argument (its own object, or Instantiate's source) or, for
					// Util.InstantiateTo(parent, prefab) and UIManager.GenerateUI(prefab), its last.
					var last = called.Name == "GenerateUI" || called.Name == "InstantiateTo" && called.IsStatic;
					var source = args.Length == 0 ? new Value() : last ? args[args.Length - 1] : args[0];
					var getterField = Getter(called);
					if (getterField != null)
						stack.Add(new Value { Field = getterField });
					else if (called.IsGenericMethod && GenericCalls.Contains(called.Name))
					{
						var component = called.GetGenericArguments()[0];
						if (source.Field != null && typeof(Component).IsAssignableFrom(component) && !component.IsAbstract
							&& !component.ContainsGenericParameters && component.Assembly == asker.Assembly)
							Add(result, source.Field, new Ask { Asker = asker, Component = component,
								Instantiated = source.Instantiated || !called.Name.StartsWith("GetComponent") });
						stack.Add(new Value());
					}
					else if (called.Name.Contains("Instantiate") || PassingCalls.Contains(called.Name))
						stack.Add(new Value { Field = source.Field, Instantiated = source.Instantiated || called.Name.Contains("Instantiate") });
					else
						stack.Add(new Value());
				}
				else if (op == OpCodes.Isinst || op == OpCodes.Castclass)
				{
					var cast = Resolve(() => method.Module.ResolveType(token, typeArgs, methodArgs));
					var value = pop();
					var field = value.Field;
					if (cast != null && field != null && field.FieldType.IsAbstract && field.FieldType.IsAssignableFrom(cast) && !cast.IsAbstract
						&& !cast.ContainsGenericParameters)
						Add(result, field, new Ask { Asker = asker, Component = cast, Cast = true });
					stack.Add(value);
				}
				else if (op == OpCodes.Dup)
					stack.Add(stack.Count == 0 ? new Value() : stack[stack.Count - 1]);
				else if (op == OpCodes.Ldelem_Ref || op == OpCodes.Ldelem || op == OpCodes.Ldelema)
				{
					pop();
					stack.Add(pop());
				}
				else if (op == OpCodes.Ret || op == OpCodes.Throw)
					stack.Clear();
				else
				{
					for (var n = Pops(op.StackBehaviourPop); n > 0; n--)
						pop();
					for (var n = Pushes(op.StackBehaviourPush); n > 0; n--)
						stack.Add(new Value());
				}
			}
		}

		// Calls whose result is the object they are called on, or a part of it.
		static readonly string[] PassingCalls = { "get_gameObject", "get_transform", "get_Item" };

		static int Pops(StackBehaviour behaviour)
		{
			switch (behaviour)
			{
				case StackBehaviour.Pop0:
				case StackBehaviour.Varpop: return 0;
				case StackBehaviour.Pop1:
				case StackBehaviour.Popi:
				case StackBehaviour.Popref: return 1;
				case StackBehaviour.Popi_popi_popi:
				case StackBehaviour.Popref_popi_popi:
				case StackBehaviour.Popref_popi_popi8:
				case StackBehaviour.Popref_popi_popr4:
				case StackBehaviour.Popref_popi_popr8:
				case StackBehaviour.Popref_popi_popref: return 3;
				default: return 2;
			}
		}

		static int Pushes(StackBehaviour behaviour)
		{
			switch (behaviour)
			{
				case StackBehaviour.Push0:
				case StackBehaviour.Varpush: return 0;
				case StackBehaviour.Push1_push1: return 2;
				default: return 1;
			}
		}

		static void Add(Dictionary<string, List<Ask>> result, FieldInfo field, Ask ask)
		{
			List<Ask> list;
			if (!result.TryGetValue(Key(field), out list))
				result[Key(field)] = list = new List<Ask>();
			if (!list.Any(a => a.Asker == ask.Asker && a.Component == ask.Component))
				list.Add(ask);
		}

		// The field that a property's getter returns (ldarg.0, ldfld, ret), or null.
		static FieldInfo Getter(MethodBase method)
		{
			if (!method.IsSpecialName || !method.Name.StartsWith("get_") || method.IsStatic)
				return null;
			byte[] il;
			try
			{
				var body = method.GetMethodBody();
				il = body == null ? null : body.GetILAsByteArray();
			}
			catch (Exception) { return null; }
			if (il == null || il.Length != 7 || il[0] != 0x02 || il[1] != 0x7B || il[6] != 0x2A)
				return null;
			var typeArgs = method.DeclaringType.IsGenericType ? method.DeclaringType.GetGenericArguments() : null;
			var field = Resolve(() => method.Module.ResolveField(BitConverter.ToInt32(il, 2), typeArgs, null));
			return field != null && HoldsObjects(field.FieldType) ? field : null;
		}

		static T Resolve<T>(Func<T> resolve) where T : class
		{
			try { return resolve(); }
			catch (Exception) { return null; }
		}

		static int OperandSize(OpCode op, byte[] il, int at)
		{
			switch (op.OperandType)
			{
				case OperandType.InlineNone: return 0;
				case OperandType.ShortInlineBrTarget:
				case OperandType.ShortInlineI:
				case OperandType.ShortInlineVar: return 1;
				case OperandType.InlineVar: return 2;
				case OperandType.InlineI8:
				case OperandType.InlineR: return 8;
				case OperandType.InlineSwitch: return 4 + 4 * BitConverter.ToInt32(il, at);
				default: return 4;
			}
		}
	}
}
