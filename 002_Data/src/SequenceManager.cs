/*
 * Singleton that queues sequences as child GameObjects and runs them one at a time. Generate adds
 * to the main list and Interrupt adds to a separate list. A run sorts the main list by priority,
 * runs each entry in order, and destroys it when done. Interrupts run before each main sequence
 * starts, between the steps of main sequences, and at the end; when only interrupts are queued,
 * they run on their own. onStartGlobal and onFinishGlobal bracket full runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SequenceManager : SingletonBehaviour<SequenceManager>
{
	// シーケンシャル処理.
	[ReadOnly, SerializeField]
	private SequenceBase currentSequence;
	[ReadOnly, SerializeField]
	private SequenceBase currentInterruptSequence;
	public System.Action onStartGlobal;
	public System.Action onFinishGlobal;

	[ReadOnly, SerializeField]
	private List<SequenceBase> sequenceList = new List<SequenceBase>();

	[ReadOnly, SerializeField]
	private List<SequenceBase> interruptList = new List<SequenceBase>();

	public bool Empty
	{
		// True only when both lists are empty.
		get { return (sequenceList.Count <= 0 && !(interruptList.Count > 0)); }
	}

	public bool IsStarted
	{
		get;
		private set;
	}

	public T Generate<T>(bool isSetTop = false, bool isUpdateCurrent = false) where T : SequenceBase
	{
		GameObject sequenceObject = new GameObject();
		sequenceObject.name = "Sequence";
		sequenceObject.transform.parent = this.transform;
		T sequence = sequenceObject.AddComponent<T>();
		sequenceObject.name = sequence.ToString();

		if (!isSetTop)
		{ sequenceList.Add(sequence); }
		else
		{
			// Sorting happens only when a run starts. A sequence inserted at the front during a
			// run therefore goes next, whatever its priority.
			sequenceList.Insert(0, sequence);
			if (isUpdateCurrent)
			{ currentSequence = sequenceList[0]; }
		}

		return sequence;
	}

	public T Interrupt<T>() where T : SequenceBase
	{
		GameObject sequenceObject = new GameObject();
		sequenceObject.name = "InterruptSequence";
		sequenceObject.transform.parent = this.transform;
		T sequence = sequenceObject.AddComponent<T>();
		sequenceObject.name = sequence.ToString();

		interruptList.Add(sequence);

		return sequence;
	}

	public void StartSequence(System.Action onFinish = null)
	{
		// Ignored while a run is active, and onFinish is not called then.
		if(IsStarted)
		{ return; }

		if(sequenceList.Count > 0)
		{
			if (currentSequence == null)
			{
				IsStarted = true;
				StartCoroutine(_StartSequence(() =>
				{
					IsStarted = false;
					TryCall(onFinish);
				}));
			}
		}
		else if(interruptList.Count > 0)
		{
			if(currentInterruptSequence == null)
			{
				IsStarted = true;
				StartCoroutine(_InterruptSequence(() =>
				{
					IsStarted = false;
					TryCall(onFinish);
				}, true));
			}
		}
		else
		{
			// With nothing queued, onFinish runs at once.
			TryCall(onFinish);
		}
	}

	public void InterruptSequence(System.Action onFinish = null)
	{
		// This starts an interrupt run without checking IsStarted or either queue.
		IsStarted = true;
		StartCoroutine(_InterruptSequence(() =>
		{
			IsStarted = false;
			TryCall(onFinish);
		}, true));
	}

	private IEnumerator _StartSequence(System.Action onFinish)
	{
		// Sorts once per run; see GetPriority for the order.
		Adjust();

		TryCall(onStartGlobal);

		while(sequenceList.Count > 0)
		{
			currentSequence = sequenceList[0];

			// Unity's == also treats a destroyed component as null, so such entries are dropped
			// too.
			if(currentSequence == null)
			{
				sequenceList.RemoveAt(0);
				continue;
			}

			// A sequence that has already started is only waited for, and one that has already
			// ended is removed at once.
			if (!currentSequence.IsFlowEnded)
			{
				if (!currentSequence.IsFlowStarted)
				{
					// Queued interrupts finish before the next main sequence starts.
					var coroutine = TryInterrupt();
					if(coroutine != null)
					{ yield return coroutine; }

					currentSequence.StartFlow(true);
				}

				while (!currentSequence.IsFlowEnded)
				{
					yield return null;
				}
			}

			// Removing by reference rather than index 0 stays correct if something was inserted at
			// the front during the run.
			sequenceList.Remove(currentSequence);
			Destroy(currentSequence.gameObject);
			currentSequence = null;
		}

		{
			// Interrupts queued during the last sequence run before the finish callbacks.
			var coroutine = TryInterrupt();
			if(coroutine != null)
			{ yield return coroutine; }
		}

		// そもそもほとんど使われていない機能なので、イレギュラー処理は放置.

		TryCall(onFinish);
		TryCall(onFinishGlobal);
	}

	// シーケンスの合間に割り込むシーケンス.
	public Coroutine TryInterrupt()
	{
		// Returns null when nothing is queued or an interrupt run is already active, so callers
		// skip the wait.
		if(!(interruptList.Count > 0))
		{ return null; }

		if(currentInterruptSequence != null)
		{ return null; }

		// force is false here, so these in-between runs do not fire the global callbacks.
		return StartCoroutine(_InterruptSequence(null, false));
	}

	private IEnumerator _InterruptSequence(System.Action onFinish, bool force)
	{
		if(force)
		{
			TryCall(onStartGlobal);
		}

		while (interruptList.Count > 0)
		{
			currentInterruptSequence = interruptList[0];
			if (!currentInterruptSequence.IsFlowEnded)
			{
				if (!currentInterruptSequence.IsFlowStarted)
				{
					// validInterrupt is false, so an interrupt never triggers further interrupts
					// between its own steps.
					currentInterruptSequence.StartFlow(false);
				}

				while (!currentInterruptSequence.IsFlowEnded)
				{
					yield return null;
				}
			}

			interruptList.Remove(currentInterruptSequence);
			Destroy(currentInterruptSequence.gameObject);
			currentInterruptSequence = null;
		}

		TryCall(onFinish);

		if(force)
		{
			TryCall(onFinishGlobal);
		}
	}

	private void TryCall(System.Action callback)
	{
		if(IsCallbackInvokeable(callback))
		{ callback(); }
	}

	private bool IsCallbackInvokeable(System.Action callback)
	{
		if(callback == null)
		{ return false; }

		// A delegate with no target, such as a static method, is never invoked.
		if(callback.Target == null)
		{ return false; }

		// Equals(null) catches a target that is a destroyed Unity object and still compares equal
		// to null.
		if(callback.Target.Equals(null))
		{ return false; }

		return true;
	}

	private void Adjust()
	{
		sequenceList.Sort((l, r) =>
		{
			return GetPriority(l) - GetPriority(r);
		});
	}

	/// <summary>
	/// Lower numbers run first. For example, a rank-up (5) runs before a level-up (6), and unlisted
	/// types (100) go last. The two retire sequences share 3 and the two head-retire sequences
	/// share 4.
	/// </summary>
	private int GetPriority(SequenceBase sequence)
	{
		if(sequence is SequenceMarry) { return 1; }
		if(sequence is SequenceMarriageSuccess) { return 2; }
		if(sequence is SequenceRetire) { return 3; }
		if(sequence is SequenceForceRetire) { return 3; }
		if(sequence is SequenceRetireHead) { return 4; }
		if(sequence is SequenceForceRetireHead) { return 4; }
		if(sequence is SequenceRankUp) { return 5; }
		if(sequence is SequenceLevelUp) { return 6; }

		return 100;
	}

	public bool Exists<T>() where T : SequenceBase
	{
		// Only the main list is searched, not the interrupts.
		return sequenceList.Exists(e => e is T) ;
	}

	public bool Exists<T>(System.Func<T, bool> pred) where T : SequenceBase
	{
		return sequenceList.Exists(e => e is T && pred(e as T));
	}
}
