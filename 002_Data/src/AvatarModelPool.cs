/*
 * Resolves avatar models by id, returning at once from the user's own avatars, from the scene's
 * avatar manager outside home, or from a local cache, and otherwise queuing one deferred per id.
 * Each late update, the queued ids are sent together in a single batch call whose results fill the
 * cache and settle the deferreds. Flush drops pending requests, disposes the tracked batch and
 * FetchAll promises, and empties the cache.
 */
using System.Collections.Generic;
using UniRx;
using UniPromise;
using Api;

public class AvatarModelPool
{
    static AvatarModelPool instance;
    static AvatarModelPool Instance
    {
        get
        {
            if (instance == null)
                instance = new AvatarModelPool();
            return instance;
        }
    }

    Dictionary<int, AvatarModel> avatars = new Dictionary<int, AvatarModel>();
    Dictionary<int, Deferred<AvatarModel>> requests = new Dictionary<int, Deferred<AvatarModel>>();

    CompositeDisposable disposable = new CompositeDisposable();

    AvatarModelPool()
    {
        // This subscription is not added to disposable, so Flush leaves the per-frame batching
        // running.
        Observable.EveryLateUpdate().Subscribe(_ => LateUpdate());
    }

    public static void Flush()
    {
        Instance.DisposeAllRequest();
        Instance.avatars.Clear();
    }

    public static Promise<AvatarModel> Fetch(int avatarId)
    {
        return Instance.FetchInternal(avatarId);
    }

    public static Promise<List<AvatarModel>> FetchAll(List<int> avatarIds)
    {
        return Instance.FetchAllInternal(avatarIds);
    }

    Promise<AvatarModel> FetchInternal(int avatarId)
    {
        // Callers must wait until the game is ready; otherwise this throws instead of returning a
        // rejected promise.
        if (!Game.IsReady)
            throw new System.Exception("Game is not ready.");

        AvatarModel avatar = Game.User.Avatars.FindByID(avatarId);
        if (avatar != null)
            return new ResolvedPromise<AvatarModel>(avatar);
        if (!SceneContext.IsHome)
        {
            avatar = SingletonBehaviour<AvatarManager>.Instance.Collection.FindByID(avatarId);
            if (avatar != null)
                return new ResolvedPromise<AvatarModel>(avatar);
        }
        if (avatars.TryGetValue(avatarId, out avatar))
            return new ResolvedPromise<AvatarModel>(avatar);

        Deferred<AvatarModel> deferred = null;
        // A second fetch of an id still waiting for the next batch gets the same deferred, so that
        // id is requested once.
        if (requests.TryGetValue(avatarId, out deferred))
            return deferred;

        deferred = new Deferred<AvatarModel>();
        requests.Add(avatarId, deferred);
        return deferred;
    }

    Promise<List<AvatarModel>> FetchAllInternal(List<int> avatarIds)
    {
        List<Promise<AvatarModel>> promises = new List<Promise<AvatarModel>>();
        foreach (int avatarId in avatarIds)
        {
            promises.Add(FetchInternal(avatarId));
        }

        return Promises.AllDone(promises).Select(list => new List<AvatarModel>(list)).AddTo(disposable);
    }

    void LateUpdate()
    {
        if (requests.Count > 0)
            ExecuteRequest();
    }

    void ExecuteRequest()
    {
        // The batch works on a copy, so clearing here lets fetches made while it is in flight
        // start a fresh batch.
        BatchRequest(new Dictionary<int, Deferred<AvatarModel>>(requests));
        requests.Clear();
    }

    void BatchRequest(Dictionary<int, Deferred<AvatarModel>> requests)
    {
        AvatarApi.Batch(new List<int>(requests.Keys)).Done(list =>
        {
            foreach (AvatarModel avatar in list)
            {
                // A re-fetched id overwrites its cached entry; an id the server does not return
                // is rejected below.
                avatars[avatar.id.Value] = avatar;
                requests[avatar.id.Value].Resolve(avatar);
                // Removing each returned id leaves only the ids the server omitted for the
                // rejection loop below.
                requests.Remove(avatar.id.Value);
            }
            foreach (Deferred<AvatarModel> deferred in requests.Values)
                deferred.Reject(new System.Exception("Avatar was not returned."));
        }).Fail(e =>
        {
            foreach (Deferred<AvatarModel> deferred in requests.Values)
                deferred.Reject(e);
        }).AddTo(disposable);
    }

    void DisposeAllRequest()
    {
        // Pending deferreds are disposed, not rejected.
        foreach (KeyValuePair<int, Deferred<AvatarModel>> pair in requests)
            pair.Value.Dispose();
        requests.Clear();

        // A fresh container lets later batches register again.
        disposable.Dispose();
        disposable = new CompositeDisposable();
    }
}
