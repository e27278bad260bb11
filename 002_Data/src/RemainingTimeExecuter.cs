/*
 * Polls the registered RemainingCounters once a second on a single coroutine and removes each one
 * as soon as it completes. The static methods do nothing when no instance exists, and the executer
 * stays idle until StartExecuter enables it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class RemainingTimeExecuter : SingletonBehaviour<RemainingTimeExecuter>
{
	private const float interval = 1.0f;

	private List<RemainingCounter> counters = new List<RemainingCounter>();

	public static void StartTimer(RemainingCounter counter)
	{
		if (Exist)
		{
			Instance.Add(counter);
		}
	}

	public static void StopTimer(RemainingCounter counter)
	{
		if (Exist)
		{
			Instance.Remove(counter);
		}
	}

	public static void StartExecuter()
	{
		if (Exist)
		{
			// Stopping first prevents a second Run loop when this is called twice.
			Instance.StopAllCoroutines();
			Instance.enabled = true;
			Instance.StartCoroutine(Instance.Run());
		}
	}

	public static void StopExecuter()
	{
		if (Exist)
		{
			Instance.enabled = false;
			// Disabling alone would not stop a running coroutine, so it is stopped explicitly.
			Instance.StopAllCoroutines();
		}
	}

	public static bool IsRunning
	{
		get
		{
			return Exist && Instance.enabled;
		}
	}


	private void Start()
	{
		Instance.enabled = false;
	}

	private void Add(RemainingCounter counter)
	{
		if (counters.Contains(counter)) return;

		counters.Add(counter);
	}

	private void Remove(RemainingCounter counter)
	{
		if (!counters.Contains(counter)) return;

		counters.Remove(counter);
	}

	private void CheckCompleteAll()
	{
		if (!enabled) return;
		// Loops over a copy because completed counters are removed, and callbacks may add or
		// remove timers, during the loop.
		foreach (RemainingCounter c in counters.ToArray())
		{
			c.CheckComplete();

			if (c.IsCompleted())
				counters.Remove(c);
		}
	}

	private IEnumerator Run()
	{
		while (enabled)
		{
			yield return new WaitForSeconds(interval);
			CheckCompleteAll();
		}
	}
}
