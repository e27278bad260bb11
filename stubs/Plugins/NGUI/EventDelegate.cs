// Stand-in for NGUI's EventDelegate: a call to a delegate or to a named method of a behaviour (with parameter values the caller fills), kept in lists that widgets run.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Serializable as NGUI's is, so that a copied object's delegates point at the copy's behaviours.
/// </summary>
[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	/// <summary>
	/// The value passed to one parameter of the named method.
	/// </summary>
	public class Parameter
	{
		public object value;
		internal Type expectedType;
	}

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	Callback mCallback;
	MethodInfo mMethod;
	Parameter[] mParameters;

	EventDelegate() { }

	/// <summary>
	/// A delegate to a method of a behaviour is also kept by name, so that a copy calls the copied behaviour.
	/// </summary>
	public EventDelegate(Callback call)
	{
		mCallback = call;
		mTarget = call != null ? call.Target as MonoBehaviour : null;
		if (mTarget != null) mMethodName = call.Method.Name;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	/// <summary>
	/// One entry per parameter of the named method; null for a delegate or a method that is not found.
	/// </summary>
	public Parameter[] parameters
	{
		get
		{
			Resolve();
			return mParameters;
		}
	}

	/// <summary>
	/// Finds the named method (public or not) on the target behaviour and its base classes.
	/// </summary>
	void Resolve()
	{
		if (mMethod != null || mTarget == null || string.IsNullOrEmpty(mMethodName)) return;
		for (Type type = mTarget.GetType(); type != null && mMethod == null; type = type.BaseType)
		{
			foreach (var m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name == mMethodName && !m.IsGenericMethodDefinition)
				{
					mMethod = m;
					break;
				}
			}
		}
		if (mMethod == null) return;
		var infos = mMethod.GetParameters();
		mParameters = new Parameter[infos.Length];
		for (int i = 0; i < infos.Length; ++i) mParameters[i] = new Parameter { expectedType = infos[i].ParameterType };
	}

	/// <summary>
	/// Runs the delegate, or the named method with the parameter values.
	/// </summary>
	public bool Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		// A destroyed target is skipped.
		if (mTarget == null) return false;
		Resolve();
		if (mMethod == null)
		{
			Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
			return false;
		}

		object[] args = null;
		if (mParameters.Length > 0)
		{
			args = new object[mParameters.Length];
			for (int i = 0; i < args.Length; ++i) args[i] = Convert(mParameters[i].value, mParameters[i].expectedType);
		}
		try
		{
			mMethod.Invoke(mTarget, args);
		}
		catch (TargetInvocationException e)
		{
			throw e.InnerException;
		}
		return true;
	}

	static object Convert(object value, Type type)
	{
		if (value != null && type.IsInstanceOfType(value)) return value;
		if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type)) return System.Convert.ChangeType(value, type);
		return type.IsValueType ? Activator.CreateInstance(type) : null;
	}

	bool Matches(Callback call)
	{
		return call != null && mCallback != null && mCallback.Equals(call);
	}

	/// <summary>
	/// Runs every delegate of the list in order; a handler may change the list while it runs.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (var del in list.ToArray())
		{
			if (del != null) del.Execute();
		}
	}

	/// <summary>
	/// Adds a call to the callback unless the list already holds one.
	/// </summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		foreach (var existing in list)
		{
			if (existing != null && existing.Matches(callback)) return existing;
		}
		var del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i].Matches(callback))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}
