/*
 * Deserializes JSON bytes with Json.NET on a thread-pool thread and hands the result or the
 * exception back through callbacks posted to the main thread.
 */
using System;
using System.IO;
using UniRx;
using Debug = UnityEngine.Debug;
using Newtonsoft.Json;

public class JsonStreamDeserializer {

    /// <summary>
    /// Deserialize from Json. it run in ThreadPool
    /// </summary>
    /// <param name="bytes">Bytes.</param>
    /// <param name="onComplete">On complete.</param>
    /// <param name="withDiagnostics">If set to <c>true</c> with diagnostics.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static void Deserialize<T>(byte[] bytes, Action<T> onComplete, Action<Exception> onException, bool withDiagnostics = false)
    {
        // Any exception thrown while parsing, such as one from a malformed payload, goes to
        // onException on the main thread instead of being lost on the worker thread.
        Scheduler.ThreadPool.Schedule(() => {
            try {
                JsonStreamDeserializer.DeserializeInternal<T>(bytes, onComplete, withDiagnostics);
            }catch(Exception e) {
                Scheduler.MainThread.Schedule(() => {
                    onException(e);
                });
            }
        });
    }

    static void DeserializeInternal<T>(byte[] bytes, Action<T> onComplete, bool withDiagnostics)
    {
        T data = default(T);
        using(var ms = new MemoryStream(bytes)) {
            using (var sr = new StreamReader(ms))
            using (var reader = new JsonTextReader(sr)) {
                var serializer = new JsonSerializer();
                // Auto reads type-name metadata where the declared type differs from the stored
                // one, so polymorphic members come back as their stored concrete types.
                serializer.TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto;
                data = serializer.Deserialize<T>(reader);
                Scheduler.MainThread.Schedule(() => onComplete(data));
            }
        }
    }
}
