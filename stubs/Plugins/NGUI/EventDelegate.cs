// Stand-in for NGUI's EventDelegate: a call to a delegate or to a named method of a behaviour, kept in lists that widgets run.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	MonoBehaviour mTarget;
	string mMethodName;
	Callback mCallback;

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	/// <summary>
	/// Runs the delegate; a named method (public or not, without parameters) is looked up on the
	/// target behaviour and its base classes.
	/// </summary>
	public bool Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;

		MethodInfo method = null;
		for (Type type = mTarget.GetType(); type != null && method == null; type = type.BaseType)
		{
			method = type.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
		}
		if (method == null)
		{
			Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
			return false;
		}
		try
		{
			method.Invoke(mTarget, null);
		}
		catch (TargetInvocationException e)
		{
			throw e.InnerException;
		}
		return true;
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
