/*
 * Extension methods wrap a routine in a Task and start it as a Unity coroutine, optionally handing
 * the Task back; Ninja holds two marker objects told apart only by identity.
 */
using System.Collections;
using UnityEngine;


namespace CielaSpike
{
	public static class ThreadNinjaMonoBehaviourExtensions
	{
		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine, out Task task)
		{
			task = new Task(routine);
			return behaviour.StartCoroutine(task);
		}

		public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine)
		{
			Task task;
			return StartCoroutineAsync(behaviour, routine, out task);
		}
	}

	public static class Ninja
	{
		public static readonly object JumpToUnity;
		public static readonly object JumpBack;

		static Ninja()
		{
			JumpToUnity = new object();
			JumpBack = new object();
		}
	}
}
