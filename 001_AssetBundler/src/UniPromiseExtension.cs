/*
 * Bridges UniPromise promises to schedulers and to Unity coroutines. OnThread re-emits a promise's
 * outcome through a new deferred on a chosen scheduler. The ToEnumerator variants wrap a promise
 * factory in a coroutine that checks once per frame until the promise settles, then reports
 * through a callback or an observer. ToSerializedEnumerator does the same for a sequence of
 * factories, starting each only after the previous one succeeded.
 */
using UnityEngine;
using UniRx;
using System.Collections;
using System;
using System.Collections.Generic;

public static class UniPromiseExtension
{

    /// <summary>
    /// Shorthand so that Done and Fail handlers attached to the result run on the main thread.
    /// </summary>
    public static UniPromise.Promise<T> OnMainThread<T>(this UniPromise.Promise<T> promise) {
        return promise.OnThread (Scheduler.MainThread);
    }

    public static UniPromise.Promise<T> OnThread<T>(this UniPromise.Promise<T> promise, IScheduler scheduler) {
        // Callers receive this new deferred; the original promise is only observed.
        var deferred = new UniPromise.Deferred<T>();

        promise.Done (t => {
            scheduler.Schedule(() => deferred.Resolve(t));
        }).Fail (e => {
            scheduler.Schedule(() => deferred.Reject(e));
        });

        return deferred;
    }


    /// <summary>
    /// The factory is not called until the returned enumerator is first advanced, e.g. by
    /// StartCoroutine.
    /// </summary>
    public static IEnumerator ToEnumerator<T>(this Func<UniPromise.Promise<T>> promiseReturner, Action<T> onSuccess = null)
    {
        var enumerator = new PromiseEnumerator<T>(promiseReturner);
        return enumerator.Enumerator(v => onSuccess?.Invoke(v));
    }

    public static IEnumerator ToEnumerator<T>(this Func<UniPromise.Promise<T>> promiseReturner, IObserver<T> observer)
    {
        var enumerator = new PromiseEnumerator<T>(promiseReturner);
        return enumerator.Enumerator(observer);
    }

    public static IEnumerator ToSerializedEnumerator<T>(this IEnumerable<Func<UniPromise.Promise<T>>> promiseReturners, Action<T> onSuccess = null)
    {
        var enumerator = new PromisesEnumerator<T>(promiseReturners);
        return enumerator.Enumerator(v => onSuccess?.Invoke(v));
    }

    public static IEnumerator ToSerializedEnumerator<T>(this IEnumerable<Func<UniPromise.Promise<T>>> promiseReturners, IObserver<T> observer)
    {
        var enumerator = new PromisesEnumerator<T>(promiseReturners);
        return enumerator.Enumerator(observer);
    }

    class PromiseEnumerator<T>
    {
        Func<UniPromise.Promise<T>> promiseReturner;

        public PromiseEnumerator(Func<UniPromise.Promise<T>> promiseReturner) {
            this.promiseReturner = promiseReturner;
        }

        /// <summary>
        /// A failed promise ends the coroutine without calling onSuccess and without passing on the
        /// error.
        /// </summary>
        public IEnumerator Enumerator(Action<T> onSuccess) {

            var finish = false;
            var fail = false;
            var reV = default(T);

            promiseReturner()
                .Done (v => {
                    finish = true;
                    reV = v;
                }).Fail (_ => {
                    fail = true;
                });

            // Yielding null waits one frame between checks; a promise that settled synchronously
            // skips the wait entirely.
            while (!finish
                && !fail
            ) {
                yield return null;
            }

            if (fail) {
                yield break;
            }

            onSuccess?.Invoke(reV);
        }

        /// <summary>
        /// Reports success as OnNext followed by OnCompleted, and failure as OnError alone.
        /// </summary>
        public IEnumerator Enumerator(IObserver<T> observer) {

            var finish = false;
            Exception exception = null;
            var reV = default(T);

            promiseReturner()
                .Done (v => {
                    finish = true;
                    reV = v;
                }).Fail (e => {
                    exception = e;
                });

            while (!finish
                && exception == null
            ) {
                yield return null;
            }

            if (exception == null) {
                observer.OnNext (reV);
                observer.OnCompleted ();
            } else {
                observer.OnError (exception);
                yield break;
            }
        }
    }

    class PromisesEnumerator<T> {

        IEnumerable<Func<UniPromise.Promise<T>>> promisesReturner;

        public PromisesEnumerator(IEnumerable<Func<UniPromise.Promise<T>>> promisesReturner) {
            this.promisesReturner = promisesReturner;
        }

        /// <summary>
        /// Factories run strictly one after another; a failure stops the loop, so later factories
        /// are never called and onSuccess is not invoked for them.
        /// </summary>
        public IEnumerator Enumerator(Action<T> onSuccess) {

            foreach(var returner in promisesReturner) {

                // These flags are declared inside the loop, so each factory's callbacks set their
                // own copies and an earlier result cannot count for the current one.
                var finish = false;
                var fail = false;
                var reV = default(T);

                returner()
                    .Done (v => {
                        finish = true;
                        reV = v;
                    }).Fail (_ => {
                        fail = true;
                    });

                while (!finish
                    && !fail
                ) {
                    yield return null;
                }

                if (fail) {
                    break;
                }

                onSuccess?.Invoke(reV);
            }
        }

        /// <summary>
        /// Each success goes to OnNext and the first failure to OnError, which ends the sequence.
        /// OnCompleted comes only after all factories succeeded, and comes directly for an empty
        /// sequence.
        /// </summary>
        public IEnumerator Enumerator(IObserver<T> observer) {

            foreach(var returner in promisesReturner) {
                var finish = false;
                var reV = default(T);
                Exception exception = null;

                returner()
                    .Done (v => {
                        finish = true;
                        reV = v;
                    }).Fail (e => {
                        exception = e;
                    });

                while (!finish
                    && exception == null
                ) {
                    yield return null;
                }

                if (exception == null) {
                    observer.OnNext (reV);
                } else {
                    observer.OnError (exception);
                    yield break;
                }
            }
            observer.OnCompleted ();
        }
    }
}
