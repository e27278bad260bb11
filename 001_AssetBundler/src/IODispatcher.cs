/*
 * Runs file reads, writes, tar packing and deletions one at a time on a worker thread and reports
 * each result through a promise. Each public request wraps its arguments in a schedule object and
 * appends it to a shared queue. The request starts at once only if it is the sole entry; otherwise
 * it waits for the ones ahead of it. A schedule's Execute runs on the thread pool. Its Resolve or
 * Reject, then removal from the queue and the start of the next entry, are posted back to the main
 * thread.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using SybeVo;
using UniRx;

public class IODispatcher : IDisposable {

    /// <summary>
    /// Created lazily on first access; Reset swaps in a fresh instance.
    /// </summary>
    public static IODispatcher Instance {
        get {
            instance = instance ?? new IODispatcher();
            return instance;
        }
    }

    /// <summary>
    /// The head entry is the one running; an entry stays in the list until its result has been
    /// delivered on the main thread.
    /// </summary>
    private List<IOSchedule> queue = new List<IOSchedule>();

    /// <summary>
    /// Collects the handles of scheduled thread-pool and main-thread actions so Dispose can tear
    /// them down together.
    /// </summary>
    private CompositeDisposable disposables = new CompositeDisposable();

    private static IODispatcher instance;

    /// <summary>
    /// Disposes the old instance's pending schedules and scheduled actions first; the new instance
    /// starts with an empty queue, so those requests are not run by it.
    /// </summary>
    public static void Reset() {
        if(instance != null) {
            instance.Dispose();
        }
        instance = new IODispatcher();
    }

    public UniPromise.Promise<string[]> ReadAllLines(string path) {
        var schedule = new IOReadLineSchedule(path);
        queue.Add(schedule);
        // A count of 1 means the queue was idle before this request, so it must be started here;
        // otherwise ExecuteNextInQueue starts it once the earlier entries finish.
        if(queue.Count == 1) {
            this.ExecuteQueue(queue[0]);
        }
        return schedule.Deferred;
    }

    public UniPromise.Promise<byte[]> ReadByteData(string path) {
        var schedule = new IOReadByteSchedule(path);
        queue.Add(schedule);
        if(queue.Count == 1) {
            this.ExecuteQueue(queue[0]);
        }
        return schedule.Deferred;
    }

    public UniPromise.Promise<UniRx.Unit> WriteLine(string path, string text) {
        var schedule = new IOWriteLineSchedule(path, text);
        queue.Add(schedule);
        if(queue.Count == 1) {
            this.ExecuteQueue(queue[0]);
        }
        return schedule.Deferred.Select(_ => UniRx.Unit.Default);
    }

    public UniPromise.Promise<UniRx.Unit> WriteByteData(string path, byte[] bytes) {
        var schedule = new IOWriteByteSchedule(path, bytes);
        queue.Add(schedule);
        if(queue.Count == 1) {
            this.ExecuteQueue(queue[0]);
        }
        return schedule.Deferred.Select(_ => UniRx.Unit.Default);
    }

    public UniPromise.Promise<List<TarInfo>> ReadTarFile(string path) {
        var schedule = new IOReadTarSchedule(path);
        queue.Add(schedule);
        if(queue.Count == 1) {
            this.ExecuteQueue(queue[0]);
        }
        return schedule.Deferred;
    }

    public UniPromise.Promise<UniRx.Unit> WriteTarFile(string path, params TarInfo[] info) {
        var schedule = new IOWriteTarSchedule(path, new List<TarInfo>(info));
        queue.Add(schedule);
        if(queue.Count == 1) {
            this.ExecuteQueue(queue[0]);
        }
        return schedule.Deferred;
    }

    public UniPromise.Promise<UniRx.Unit> Delete(string path) {
        var schedule = new IODeleteSchedule(path);
        queue.Add(schedule);
        if(queue.Count == 1) {
            this.ExecuteQueue(queue[0]);
        }
        return schedule.Deferred;
    }

    /// <summary>
    /// Does the blocking work on the pool thread, then posts the promise outcome and the queue
    /// advance to the main thread, so callbacks get results there and the queue is shifted only
    /// there.
    /// </summary>
    void ExecuteScheduleInThread(IOSchedule schedule) {
        try {
            schedule.Execute();
            Scheduler.MainThread.Schedule(() => {
                schedule.Resolve();
                this.ExecuteNextInQueue();
            }).AddTo(this.disposables);
            return;
        }catch(Exception ex) {
            Scheduler.MainThread.Schedule(() => {
                // The message is the schedule's full type name, " Fail." and the original message;
                // e.g. "IOReadByteSchedule Fail." followed by the I/O error text on the next line.
                schedule.Reject(new System.Exception(schedule.GetType().FullName + " Fail.\n" + ex.Message));
                this.ExecuteNextInQueue();
            }).AddTo(this.disposables);
        }
    }

    /// <summary>
    /// Call only after the head entry has finished: it drops that head and starts the next one, or,
    /// when the queue is empty, replaces the disposable holder so it does not grow across idle
    /// periods.
    /// </summary>
    public void ExecuteNextInQueue() {
        queue.RemoveAt(0);
        if(queue.Count > 0) {
            this.ExecuteQueue(queue[0]);
        } else {
            this.disposables = new CompositeDisposable();
        }
    }

    public void ExecuteQueue(IOSchedule schedule) {
        Scheduler.ThreadPool.Schedule(() => {
            this.ExecuteScheduleInThread(schedule);
        }).AddTo(this.disposables);
    }

    #region IDisposable implementation

    /// <summary>
    /// Disposes the deferred of every queued schedule, empties the queue and disposes all collected
    /// scheduled-action handles.
    /// </summary>
    public void Dispose ()
    {
        queue.ForEach(q => {
            q.Dispose();
        });
        queue.Clear();
        disposables.Dispose();
    }

    #endregion
}

/// <summary>
/// Execute reads the whole file into Data on the worker thread; Resolve later hands Data to the
/// promise.
/// </summary>
public class IOReadByteSchedule : IOReadSchedule<byte[]> {
    public IOReadByteSchedule(string path) : base(path) {}

    public override void Execute ()
    {
        this.Data = ByteDataService.ReadFile(Path);
    }
}
public class IOReadLineSchedule : IOReadSchedule<string[]> {
    public IOReadLineSchedule(string path) : base(path) {}

    public override void Execute ()
    {
        this.Data = ByteDataService.ReadFileAsLines(this.Path);
    }
}
public class IOReadTarSchedule : IOReadSchedule<List<TarInfo>> {
    public IOReadTarSchedule(string path) : base(path) {}

    public override void Execute ()
    {
        this.Data = TarFileService.ReadFile(Path);
    }
}
public class IOWriteByteSchedule : IOWriteSchedule {
    public byte[] Data { get; set; }
    public IOWriteByteSchedule(string path, byte[] data) : base(path) {
        this.Data = data;
    }

    public override void Execute ()
    {
        ByteDataService.WriteFile(Path, this.Data);
    }
}
/// <summary>
/// The text is written as a single line, so the file ends with a line break.
/// </summary>
public class IOWriteLineSchedule : IOWriteSchedule {
    public string Data { get; set; }
    public IOWriteLineSchedule(string path, string data) : base(path) {
        this.Data = data;
    }

    public override void Execute ()
    {
        ByteDataService.WriteFile(Path, this.Data);
    }
}
/// <summary>
/// Packs all entries into a new tar archive at Path and replaces any existing file.
/// </summary>
public class IOWriteTarSchedule : IOWriteSchedule {
    public List<TarInfo> Data { get; set; }
    public IOWriteTarSchedule(string path, List<TarInfo> data) : base(path) {
        this.Data = data;
    }

    public override void Execute ()
    {
        TarFileService.WriteFile(Path, this.Data);
    }
}

/// <summary>
/// Removes a directory with all its contents, or a single file; a missing path only logs a warning,
/// and the promise still resolves.
/// </summary>
public class IODeleteSchedule : IOSchedule {
    public  UniPromise.Deferred<UniRx.Unit> Deferred { get; set; }

    public IODeleteSchedule(string path) : base(path) {
        this.Deferred = new UniPromise.Deferred<UniRx.Unit>();
    }

    public override void Execute() {
        if(System.IO.Directory.Exists(this.Path)) {
            System.IO.Directory.Delete(this.Path, true);
        } else if(System.IO.File.Exists(this.Path)) {
            System.IO.File.Delete(this.Path);
        } else {
            Debug.LogWarning("Tried to remove " + this.Path + " but that path did not exist.");
        }
    }

    public override void Resolve() {
        Deferred.Resolve(UniRx.Unit.Default);
    }

    public override void Dispose() {
        this.Deferred.Dispose();
    }

    public override void Reject (Exception ex)
    {
        this.Deferred.Reject(ex);
    }
}

/// <summary>
/// Base for writes: the promise carries no value and resolves with Unit once Execute has returned.
/// </summary>
public abstract class IOWriteSchedule : IOSchedule {
    public  UniPromise.Deferred<UniRx.Unit> Deferred { get; set; }

    public IOWriteSchedule(string path) : base(path) {
        this.Deferred = new UniPromise.Deferred<UniRx.Unit>();
    }

    public override void Resolve() {
        Deferred.Resolve(UniRx.Unit.Default);
    }

    public override void Dispose() {
        this.Deferred.Dispose();
    }

    public override void Reject (Exception ex)
    {
        this.Deferred.Reject(ex);
    }

}
/// <summary>
/// Base for reads: Execute stores the result in Data off the main thread, and Resolve, run later on
/// the main thread, passes it to the promise.
/// </summary>
public abstract class IOReadSchedule<T> : IOSchedule {
    public  UniPromise.Deferred<T> Deferred { get; set; }

    public T Data { get; set; }

    public IOReadSchedule(string path) : base(path) {
        this.Deferred = new UniPromise.Deferred<T>();
    }

    public override void Resolve() {
        Deferred.Resolve(this.Data);
    }

    public override void Dispose() {
        this.Deferred.Dispose();
    }

    public override void Reject (Exception ex)
    {
        this.Deferred.Reject(ex);
    }
}

/// <summary>
/// Contract for one queued operation: Execute does the blocking work off the main thread, while
/// Resolve, Reject and Dispose act on the schedule's promise.
/// </summary>
public abstract class IOSchedule {
    public string Path { get; set; }

    public IOSchedule(string path) {
        this.Path = path;
    }

    public abstract void Execute();
    public abstract void Dispose();
    public abstract void Reject(Exception ex);
    public abstract void Resolve();
}
