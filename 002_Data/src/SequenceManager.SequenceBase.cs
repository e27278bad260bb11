/*
 * Base class for one step of a sequenced flow, run as a coroutine. _StartFlow steps the subclass's
 * Flow by hand. Before handling each yielded value, it waits while an error is shown and can let
 * SequenceManager run queued interrupts. It then runs nested IEnumerators or SequenceBases, waits
 * for float seconds, or stops on SequenceStop. At the end it calls onSequenceFinish or
 * onSequenceStop and sets flowEnded, which SequenceManager polls.
 */
using System.Collections;
using UnityEngine;

public abstract partial class SequenceBase : MonoBehaviour
{
	public System.Action onSequenceFinish;
	public System.Action onSequenceStop;

	// MEMO: ストップフラグ、外部から呼ぶと次の動作に移らず中断します.
	protected bool stopped;
	protected bool flowStarted;
	protected bool flowEnded;

	public bool IsFlowStarted
	{
		get { return flowStarted; }
	}
	public bool IsFlowEnded
	{
		get { return flowEnded; }
	}

	// 動作の実装.
	// yield return で次の処理を呼べます.
	// サブルーチンも呼ぶことができます.
	protected abstract IEnumerator Flow();

	// シーケンス処理単位で開始させます.
	public void StartFlow(bool validInterrupt)
	{
		StartCoroutine(_StartFlow(validInterrupt));
	}
	protected IEnumerator _StartFlow(bool validInterrupt)
	{
		flowStarted = true;

		Debug.Log("Start: " + gameObject.name);

		IEnumerator flowRoutine = Flow();
		// A yielded value of any other type, including null, causes no wait: the loop moves
		// straight to the next step in the same frame.
		while (flowRoutine.MoveNext())
		{
			while(ErrorHandler.Showing)
			{ yield return null; }

			if(validInterrupt)
			{
				var coroutine = SequenceManager.Instance.TryInterrupt();
				if(coroutine != null)
				{ yield return coroutine; }
			}

			if (flowRoutine.Current is IEnumerator)
			{
				IEnumerator routine = flowRoutine.Current as IEnumerator;

				yield return StartCoroutine(routine);
			}
			else if (flowRoutine.Current is float)
			{
				float wait = (float)flowRoutine.Current;

				yield return new WaitForSeconds(wait);
			}
			else if (flowRoutine.Current is SequenceBase)
			{
				SequenceBase sequence = flowRoutine.Current as SequenceBase;

				// The nested sequence fires its own callbacks and sets its own flowEnded. It
				// inherits this sequence's validInterrupt.
				yield return StartCoroutine(sequence._StartFlow(validInterrupt));
			}
			else if (flowRoutine.Current is SequenceStopTag)
			{
				// The rest of Flow never runs, and onSequenceStop fires instead of
				// onSequenceFinish.
				stopped = true;

				break;
			}
			else if (flowRoutine.Current is Coroutine)
			{
				Debug.LogError("Error: SequenceBase.Flow()定義ではCoroutineを返さないでください.\nIEnumerator、float値、SequenceStopのいずれかを返してください.");

				yield return null;
			}
		}

		if (!stopped)
		{
			Debug.Log("Finish: " + gameObject.name);

			if (onSequenceFinish != null)
			{ onSequenceFinish(); }
		}
		else
		{
			Debug.Log("Stop: " + gameObject.name);

			if (onSequenceStop != null)
			{ onSequenceStop(); }
		}

		flowEnded = true;
	}

	/// <summary>
	/// One shared instance is used; only its type is checked.
	/// </summary>
	private static readonly SequenceStopTag stopTag = new SequenceStopTag();
	protected SequenceStopTag SequenceStop { get { return stopTag; } }
}
