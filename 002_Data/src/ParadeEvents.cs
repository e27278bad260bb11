/*
 * Wraps each parade sequence in a promise. Every method generates one sequence from
 * SequenceManager and initializes it with the given handlers. It then resolves a Deferred when the
 * sequence reports that it has finished. onSequenceFinish is assigned before StartSequence, so the
 * callback is in place before the sequence can finish.
 */
using UniRx;
using UniPromise;

public class ParadeEvents
{
	public static Promise<Unit> ParadeCheering (ParadeTroopsHandler troopsHandler, ParadeMembersController membersController)
	{
		// Returned as a Promise that resolves with Unit.Default. It carries no value, only the
		// fact that the sequence completed.
		var deferred = new Deferred<Unit> ();

		var seq = SequenceManager.Instance.Generate<SequenceParadeCheering> ();

		seq.Initialize (troopsHandler, membersController);

		seq.onSequenceFinish = () => {
			deferred.Resolve (Unit.Default);
		};

		SequenceManager.Instance.StartSequence ();

		return deferred;
	}

	public static Promise<Unit> ShowNobleResult (ParadeMembersController membersController, bool penalty)
	{
		var deferred = new Deferred<Unit> ();

		var seq = SequenceManager.Instance.Generate<SequenceParadeFinishResult> ();

		// penalty is passed through to the result sequence unchanged.
		seq.Initialize (membersController, penalty);

		seq.onSequenceFinish = () => {
			deferred.Resolve (Unit.Default);
		};

		SequenceManager.Instance.StartSequence ();

		return deferred;
	}

	public static Promise<Unit> ShowKngihtEntry (ParadeTroopsHandler troopsHandler)
	{
		var deferred = new Deferred<Unit> ();

		var seq = SequenceManager.Instance.Generate<SequenceParadeKnightEntry> ();

		seq.Initialize (troopsHandler);

		seq.onSequenceFinish = () => {
			deferred.Resolve (Unit.Default);
		};

		SequenceManager.Instance.StartSequence ();

		return deferred;
	}

	public static Promise<Unit> ShowNobleEntry (ParadeTroopsHandler troopsHandler)
	{
		var deferred = new Deferred<Unit> ();

		var seq = SequenceManager.Instance.Generate<SequenceParadeNobleEntry> ();

		seq.Initialize (troopsHandler);

		seq.onSequenceFinish = () => {
			deferred.Resolve (Unit.Default);
		};

		SequenceManager.Instance.StartSequence ();

		return deferred;
	}
}
