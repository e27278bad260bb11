using UnityEngine;

using System.Threading;
using System;
using MsgPack;
using UniRx;

/// <summary>
/// Same threading contract as JsonStreamDeserializer: unpacking runs on the thread pool, and
/// callbacks run on the main thread.
/// </summary>
public class MsgPackDeserializer {

    /// <summary>
    /// Deserialize from MessagePack. it run in ThreadPool.
    /// Plz Run AOTInitializer in another the other scene before deserializing the script.
    /// </summary>
    /// <param name="bytes">Bytes.</param>
    /// <param name="onComplete">On complete.</param>
    /// <param name="withDiagnostics">If set to <c>true</c> with diagnostics.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static void Deserialize<T>(byte[] bytes, Action<T> onComplete, Action<Exception> onException, bool withDiagnostics = false)
    {
        Scheduler.ThreadPool.Schedule(() => {
            try {
                MsgPackDeserializer.DeserializeInternal<T>(bytes, onComplete, withDiagnostics);
            }catch (Exception e) {
                // Only unpack failures reach onException. Exceptions thrown by onComplete happen
                // later on the main thread.
                Scheduler.MainThread.Schedule(() => onException(e));
            }
        });
    }

    public static void DeserializeInternal<T>(byte[] bytes, Action<T> onComplete, bool withDiagnostics)
    {
        T result = new ObjectPacker().Unpack<T>(bytes);
        Scheduler.MainThread.Schedule(() => onComplete(result));
    }
}
