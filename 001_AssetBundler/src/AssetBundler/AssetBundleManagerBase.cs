/*
 * Downloads Unity asset bundles and loads assets from them, sharing each bundle between requests
 * through reference counts. Initialize must run first: it downloads the manifest, and every later
 * operation reads bundle dependencies and cache hashes from it. Download and LoadAsset start
 * coroutines that create or reuse entries in loadReferences, which holds downloads in flight, and
 * each such entry is ticked by Update. LoadAsset also turns finished downloads into loaded bundles
 * kept in bundleReferences, passing each download's hold count on to the bundle, and
 * convertingList keeps one name from being converted twice at the same time. UnloadAssetBundle
 * gives back the holds that LoadAsset leaves on a request's bundles, and AbortAll drops all shared
 * state at once.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundler
{
    public abstract class AssetBundleManagerBase<LoadType> : AbstractManager where LoadType : class, IAssetBundleLoad, IDisposable, new()
    {
        /// <summary>
        /// Scales download progress so callers see at most 0.99 until the operation reports 1.0
        /// itself; a download at 0.5 is reported as 0.495.
        /// </summary>
        const float ProgressClampRate = 0.99f;
        /// <summary>
        /// 同時に並行ダウンロードする最大数
        /// </summary>
        const int MaxLoad = 15;
        /// <summary>
        /// マニフェストのアセット名
        /// </summary>
        const string ManifestAssetName = "AssetBundleManifest";

        /// <summary>
        /// Prefix for the manifest and bundle URLs, joined to the rest with "/" by string
        /// concatenation.
        /// </summary>
        protected System.Uri baseURL;
        // マニフェストデータ
        protected AssetBundleManifest manifest;
        /// <summary>
        /// Set only while the manifest bundle is open, between loading it and reading its manifest;
        /// AbortAll unloads it if an abort lands in that gap.
        /// </summary>
        AssetBundle manifestBundle;
        /// <summary>
        /// Multicast callback. Each running AssetbundleOperation adds a handler that calls its
        /// request's CallAbort and removes it once its downloads are converted, so AbortAll reaches
        /// only requests still downloading or converting.
        /// </summary>
        System.Action onAbort;
        // アセットバンドル
        Dictionary<string, DisposableReference<DisposableAssetBundle>> bundleReferences = new Dictionary<string, DisposableReference<DisposableAssetBundle>>();
        // ダウンロードしているデータ
        Dictionary<string, DisposableReference<LoadType>> loadReferences = new Dictionary<string, DisposableReference<LoadType>>();
        // ロードのセマフォ
        HashSet<string> loadingSemaphore = new HashSet<string>();
        // 変換リスト
        List<DisposableReference<LoadType>> convertingList = new List<DisposableReference<LoadType>>();
        private static AbstractManager instance;

        protected AssetBundleManagerBase() { }

        // 
        // Getter
        //
        public override bool IsBusy
        {
            // Counts the manifest download as well, so the manager reports busy while Initialize
            // is still fetching.
            get
            {
                if (loadReferences.Count > 0)
                {
                    return true;
                }

                if (loadingSemaphore.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }
        /// <summary>
        /// Counts download entries, not requests, so several requests sharing a bundle count as
        /// one.
        /// </summary>
        public override int BusyNum { get { return loadReferences.Count; } }
        public override int BusySemaphoreNum { get { return loadingSemaphore.Count; } }


        /// <summary>
        /// ダウンロードを行う
        /// </summary>
        public override void Initialize(
            Uri baseURL,
            Action<float> progress,
            Action complete,
            Action<Exception> error
        ) {
            this.baseURL = baseURL;
            // Runs after baseURL is stored and before the manifest coroutine starts; it stops
            // earlier coroutines and clears every dictionary, so the manifest key added below is
            // free.
            Reset();
            StartCoroutine(
                AssetBundleManifestOperation(progress, complete, error)
            );
        }
        
        IEnumerator AssetBundleManifestOperation(
            Action<float> progress,
            Action complete,
            Action<Exception> error
        ) {
            // Waits for the base class's IsReady before any download starts.
            while (!IsReady)
            {
                yield return new WaitUntil(() => IsReady);
            }

            // The manifest download is registered like a bundle download, so Update ticks it and
            // AbortAll can dispose it.
            var manifestLoad = new LoadType();
            var manifestRef = new DisposableReference<LoadType>(ManifestAssetName, manifestLoad);
            loadReferences.Add(ManifestAssetName, manifestRef);

            // ダウンロードの開始
            manifestLoad.Download(
                new Uri(this.baseURL + "/" + AssetBundlePath.Manifest)
            );
            while (!manifestLoad.IsDone)
            {
                // Reported every frame while the download runs, capped at 0.99.
                progress(manifestLoad.Progress * ProgressClampRate);
                yield return null;
            }
                
            // エラー検知
            if (manifestLoad.Error != null)
            {
                // complete is not called on this path.
                error(new Exception(manifestLoad.Error));
                yield break;
            }

            // データベースのロード
            manifestBundle = manifestLoad.LoadAssetBundle();
            // Released as soon as the bundle is taken, so that the download stops counting toward
            // IsBusy and MaxLoad once Release reports the entry finished.
            ReleaseLoadReference(ManifestAssetName);
            var assetReq = manifestBundle.LoadAssetAsync(
                ManifestAssetName,
                typeof(AssetBundleManifest)
            );
            yield return assetReq;
            manifest = assetReq.asset as AssetBundleManifest;
            // Unload(false) closes the bundle but keeps the manifest object just read from it.
            manifestBundle.Unload(false);
            manifestBundle = null;
        
            // 終了
            complete();
            // complete is called before the final progress of 1.0.
            progress(1.0f);
        }

        void Reset()
        {
            // Runs before the manifest is unloaded, so no coroutine can still be reading the
            // manifest.
            AbortAll();

            Resources.UnloadAsset(manifest);
        }

        /// <summary>
        /// 処理中の情報をキャンセル
        /// </summary>
        public override void AbortAll()
        {
            // Runs first so that requests in flight get CallAbort before their coroutines are
            // stopped. The stopped coroutines do no cleanup of their own, which is why every
            // reference is disposed and cleared below.
            onAbort?.Invoke();

            StopAllCoroutines();
            if (manifestBundle != null)
            {
                manifestBundle.Unload(false);
                manifestBundle = null;
            }
            
            foreach (var ab in bundleReferences.Values) {
                ab.Dispose();
            }
            foreach (var ld in loadReferences.Values) {
                ld.Dispose();
            }

            bundleReferences.Clear();
            loadReferences.Clear();
            // Clearing the semaphore lets new Download calls for the same names proceed.
            loadingSemaphore.Clear();
            convertingList.Clear();
        }

        /// <summary>
        /// Drops one hold on the named download. The entry leaves loadReferences only when Release
        /// returns true, and unknown names are ignored.
        /// </summary>
        void ReleaseLoadReference(string assetBundleName)
        {
            DisposableReference<LoadType> load = null;
            if (loadReferences.TryGetValue(assetBundleName, out load))
            {
                if (load.Release())
                {
                    loadReferences.Remove(assetBundleName);
                }
            }
        }

        /// <summary>
        /// Releases by name through the dictionary rather than on the listed object, and skips
        /// disposed entries, so a name whose entry is already gone does nothing.
        /// </summary>
        void ReleaseLoadReferences(List<DisposableReference<LoadType>> loadReferences)
        {
            foreach (var refe in loadReferences)
            {
                if (!refe.IsDisposed)
                {
                    ReleaseLoadReference(refe.Name);
                }
            }
        }

        /// <summary>
        /// Same pattern as ReleaseLoadReference, for loaded bundles.
        /// </summary>
        void ReleaseBundleReference(string assetBundleName)
        {
            DisposableReference<DisposableAssetBundle> ab = null;
            if(bundleReferences.TryGetValue(assetBundleName, out ab)) {
                if (ab.Release()) {
                    bundleReferences.Remove(assetBundleName);
                }
            }
        }

        void ReleaseBundleReferences(List<DisposableReference<DisposableAssetBundle>> assetBundleReferences)
        {
            foreach (var refe in assetBundleReferences)
            {
                if (!refe.IsDisposed)
                {
                    ReleaseBundleReference(refe.Name);
                }
            }
        }

        /// <summary>
        /// Returns at once. The result, errors and progress reach the caller only through the
        /// request's callbacks.
        /// </summary>
        public override void LoadAsset<T>(AssetRequest<T> request)
        {
            StartCoroutine(AssetbundleOperation(request));
        }

        /// <summary>
        /// Logs the request and detaches the given abort handler, so later AbortAll calls no longer
        /// reach that request.
        /// </summary>
        private void OperationBreak<T>(
            AssetRequest<T> request,
            System.Action _onAbort) where T : UnityEngine.Object
        {
            Debug.LogWarningFormat("!! opetation OperationBreak() !!: {0}", request.AssetName);
            onAbort -= _onAbort;
        }

        /// <summary>
        /// Runs in two phases. First it takes a hold on every bundle the request needs, converting
        /// downloads into bundles when needed; then it loads the named asset from the requested
        /// bundle.
        /// </summary>
        IEnumerator AssetbundleOperation<T>(
            AssetRequest<T> request) where T : UnityEngine.Object
        {
            // マニフェストがロードされていない
            if (manifest == null)
            {
                // Fails at once if Initialize has not yet set the manifest.
                request.CallError(new System.Exception("AssetBundle Manager: No Manifest"));
                yield break;
            }

            System.Action _onAbort = () =>
            {
                Debug.LogWarningFormat("!! onAbort !!: {0}", request.AssetName);
                request.CallAbort();
            };
            onAbort += _onAbort;
                
            // アセットバンドルをロードする
            {
                List<DisposableReference<DisposableAssetBundle>> abRefeList = new List<DisposableReference<DisposableAssetBundle>>();
                List<DisposableReference<LoadType>> loadingRefList = new List<DisposableReference<LoadType>>();
                Dictionary<DisposableReference<LoadType>, DisposableReference<DisposableAssetBundle>> containerList = new Dictionary<DisposableReference<LoadType>, DisposableReference<DisposableAssetBundle>>();
                List<string> assetbundleNames = new List<string>();
                // Puts the requested bundle first, followed by all of its dependencies from the
                // manifest.
                assetbundleNames.Add(request.AssetBundleName);
                assetbundleNames.AddRange(manifest.GetAllDependencies(request.AssetBundleName));

                foreach (var assetbundleName in assetbundleNames)
                {
                    DisposableReference<DisposableAssetBundle> abRefe = null;
                    // A bundle already loaded needs no download; this operation just takes a hold
                    // on it.
                    if((abRefe = FindAssetBundleReference(assetbundleName)) != null)
                    {
                        // すでにバンドルがある
                        abRefe.Retain();
                        abRefeList.Add(abRefe);
                    }
                    else
                    {
                        // 新しくロードを行う
                        var load = FindOrCreateLoadReference(assetbundleName);
                        // Each operation holds what it loads, as a download does, until its
                        // ReleaseBundleReferences; another request's release leaves it loaded.
                        load.Retain();
                        loadingRefList.Add(load);
                    }
                }
                // 参照をバンドルに代える
                foreach (var loadRefe in loadingRefList)
                {
                    // アセットバンドル変換のリストに積まれていたら変換が終わるまで待つ。
                    // 既に変換されていたら、変換済みの参照になる
                    while (IsConverting(loadRefe))
                    {
                        yield return null;
                    }
                    // Skips a download already converted by this operation, which happens when its
                    // name appears twice in the list.
                    if (containerList.ContainsKey(loadRefe))
                    {
                        continue;
                    }
                    // 変換中のリストに積む
                    convertingList.Add(loadRefe);
                    DisposableReference<DisposableAssetBundle> abRefe = null;
                    DisposableReference<DisposableAssetBundle> result = null;
                    System.Exception loadException = null;
                    // Runs the conversion as a nested coroutine. Its callbacks set either result
                    // or loadException.
                    yield return ConvertReferenceAsync(loadRefe, 
                    (r) =>
                    {
                        result = r;    
                    },
                    (e) =>
                    {
                        loadException = e;    
                    });

                    // リストからも取り除く
                    convertingList.Remove(loadRefe);

                    if (result != null)
                    {
                        abRefe = result;
                    }

                    // valueが出力されていない場合は変換の失敗なので、
                    // 例外処理
                    if (abRefe == null)
                    {
                        // loadExceptionで外に投げる
                        loadException = new System.Exception("error convert Assetbundle :" + loadRefe.Name);
                    }

                    if (loadException != null)
                    {
                        // Gives back this operation's holds on downloads and bundles before
                        // reporting the error.
                        ReleaseLoadReferences(loadingRefList);
                        ReleaseBundleReferences(abRefeList);
                        request.CallError(loadException);
                        yield break;
                    }

                    // The bundle entry now carries the holds that were on the download, including
                    // this operation's own hold.
                    abRefeList.Add(abRefe);
                    containerList.Add(loadRefe, abRefe);
                }
                // ダウンロードの停止
                onAbort -= _onAbort;

                // アセットのロード
                {
                    // Looks the requested bundle up again by name instead of taking it from
                    // abRefeList.
                    var abRefe = FindAssetBundleReference(request.AssetBundleName);
                    if (abRefe == null)
                    {
                        // ロードしていない
                        ReleaseBundleReferences(abRefeList);
                        request.CallError(new System.Exception("AssetBundle is not loaded: " + request.AssetBundleName));
                        yield break;
                    }

                    // アセットバンドルがアンロードだったら処理しない
                    if (abRefe.IsDisposed)
                    {
                        ReleaseBundleReferences(abRefeList);
                        request.CallError(new System.Exception("AssetBundle is already unload: " + request.AssetBundleName));
                        yield break;
                    }

                    // 非同期ロードの開始
                    var assetReq = abRefe.Content.LoadAssetAsync(request.AssetName, typeof(T));
                    while (!assetReq.isDone)
                    {
                        request.CallProgress(assetReq.progress);
                        yield return null;
                    }

                    // エラー検知
                    UnityEngine.Object content = assetReq.asset;
                    // A null asset means the name was not found or did not match T.
                    if (content == null)
                    {
                        ReleaseBundleReferences(abRefeList);
                        request.CallError(new System.Exception("AssetBundle contents error: " + request.AssetName));
                        yield break;
                    }

                    // 結果のコールバック
                    // The request's own hold on the bundle and its dependencies, that its
                    // UnloadAssetBundle gives back.
                    foreach (var refe in abRefeList)
                    {
                        refe.Retain();
                    }

                    // Both branches pass the same object cast to T; if the object is not a T, the
                    // request receives null.
                    Sprite spriteContent = content as Sprite;
                    if (spriteContent != null)
                    {
                        request.CallComplete(spriteContent as T);
                    }
                    else
                    {
                        request.CallComplete(content as T);
                    }
                    // 終了
                    ReleaseBundleReferences(abRefeList);
                    request.CallProgress(1.0f);
                }
            }
        }
        
        /// <summary>
        /// ダウンロード。駆動中は再ビルドされない
        /// </summary>
        public override void Download(DownloadRequest request)
        {
            // Returns at once. This fills the download cache for a bundle and its dependencies but
            // loads no bundle into bundleReferences.
            StartCoroutine(AssetbundleDownloadOperation(request));
        }

        IEnumerator AssetbundleDownloadOperation(
            DownloadRequest request)
        {
            // マニフェストがロードされていない
            if (manifest == null)
            {
                request.CallError(new System.Exception("AssetBundle Manager: No Manifest"));
                yield break;
            }

            // ロード対象のアセットバンドルの取得
            while (loadReferences.Count >= MaxLoad)
            {
                yield return null;
            }
            // ロードのセマフォ審査
            while (loadingSemaphore.Contains(request.AssetBundleName))
            {
                yield return null;
            }

            // ダウンロードの停止
            if (request.IsDisposed)
            {
                yield break;
            }

            // セマフォ開放禁止区
            loadingSemaphore.Add(request.AssetBundleName);


            // リクエストされたアセットバンドルと依存アセットバンドルの参照を取得
            // ロード待ちのアセットバンドルの参照保持用
            List<DisposableReference<LoadType>> loading = new List<DisposableReference<LoadType>>();

            List<string> requireAssetBundleNames = new List<string>();
            requireAssetBundleNames.Add(request.AssetBundleName);
            requireAssetBundleNames.AddRange(manifest.GetAllDependencies(request.AssetBundleName));

            foreach (var name in requireAssetBundleNames)
            {
                // キャッシュ済みの場合はロードしない
                if (IsCached(name))
                {
                    continue;
                }

                // ロードが実行されていなかった場合は、実行する
                var load = FindOrCreateLoadReference(name);
                // This operation's hold on the download, given back once the download finishes or
                // on error.
                load.Retain();
                loading.Add(load);
            }

            // 進捗報告用バッファ
            var doneList = new List<DisposableReference<LoadType>>();

            // ロード済みのアセットの進捗
            var loadedProgress = 0.0f;


            // ロード待ちのアセットバンドルがなくなるまでループ
            while (loading.Count > 0)
            {
                for (int i = 0; i < loading.Count; ++i)
                {
                    // ダウンロードが終了したものは除外する
                    var waiting = loading[i];
                    // A disposed entry is treated as finished.
                    if (waiting.IsDisposed)
                    {
                        doneList.Add(waiting);
                        continue;
                    }
                    // A finished download is marked done, but the error check below still runs in
                    // the same pass, so a download that finished with an error fails the request.
                    if ( waiting.Content.IsDone )
                    {
                        doneList.Add(waiting);
                    }

                    // ダウンロード失敗したアセットがあったら終了
                    if (waiting.Content.Error != null)
                    {
                        var e = new Exception(waiting.Content.Error);
                        // Gives back holds on the downloads still in the waiting list before
                        // reporting the error.
                        ReleaseLoadReferences(loading);
                        loadingSemaphore.Remove(request.AssetBundleName);
                        request.CallError(e);
                        yield break;
                    }
                }

                // ロードが終わったアセットを待ちリストから除外する
                for (int i = 0; i < doneList.Count; ++i)
                {
                    var done = doneList[i];
                    // Each finished download leaves the waiting list and gives back the hold taken
                    // at the start of the request.
                    loading.Remove(done);
                    ReleaseLoadReference(done.Name);
                    ++loadedProgress;
                }
                doneList.Clear();

                // Progress over all downloads of this request, capped below 1.0 until completion.
                request.CallProgress( GetLoadProgress(loading, loadedProgress) * ProgressClampRate );
                yield return null;
            }

            // ダウンロードの停止
            if(request.IsDisposed)
            {
                loadingSemaphore.Remove(request.AssetBundleName);
                yield break;
            }

            // 完了
            request.CallProgress(1.0f);
            request.CallComplete();
            loadingSemaphore.Remove(request.AssetBundleName);
        }

        /// <summary>
        /// ダウンロードの進捗状況を取得
        /// </summary>
        float GetLoadProgress(List<DisposableReference<LoadType>> nowLoadings, float loadedProgress)
        {
            float sumProgress = 0.0f;
            for (int i = 0; i < nowLoadings.Count; ++i)
            {
                var load = nowLoadings[i];
                sumProgress += load.Content.Progress;
            }

            // Each finished download counts as 1.0. With 2 finished and 2 still at 0.5 and 0.25,
            // the result is (0.75 + 2) / (2 + 2) = 0.6875. It is called only while downloads
            // remain, so the divisor is at least 1.
            return (sumProgress + loadedProgress) / (nowLoadings.Count + loadedProgress) ;
        }

        /// <summary>
        /// アセットバンドル参照の取得
        /// </summary>
        DisposableReference<DisposableAssetBundle> FindAssetBundleReference(string assetBundleName)
        {
            DisposableReference<DisposableAssetBundle> refe = null;
            // Returns null when no bundle of that name is loaded.
            bundleReferences.TryGetValue(assetBundleName, out refe);

            return refe;
        }

        /// <summary>
        /// アセットバンドル参照への変換
        /// </summary>
        DisposableReference<DisposableAssetBundle> ConvertReference(DisposableReference<LoadType> loadReference)
        {
            // Synchronous counterpart of ConvertReferenceAsync. It reuses an existing bundle, or
            // builds one from the download and moves the download's holds onto it.
            DisposableReference<DisposableAssetBundle> refe = FindAssetBundleReference(loadReference.Name);

            if (refe == null)
            {
                if (loadReference.IsDisposed)
                {
                    throw new Exception("asset bundle load is already disposed : " + loadReference.Name);
                }

                try
                {
                    var ab = new DisposableAssetBundle(loadReference.Content.LoadAssetBundle());
                    refe = new DisposableReference<DisposableAssetBundle>(loadReference.Name, ab);
                    bundleReferences.Add(refe.Name, refe);
                }
                catch (ArgumentException e)
                {
                    // Re-thrown with the bundle name attached, so the failing bundle can be
                    // identified.
                    throw new Exception(string.Format("{0} : {1}", e.Message, loadReference.Name));
                }

                // Moves the holds across: a download with 3 holds gives the new bundle 3 retains
                // and is released 3 times, leaving loadReferences once Release reports the last
                // one.
                int numReference = loadReference.Reference;

                // loadReferenceの数だけ新たに参照を作る
                for (int i = 0; i < numReference; ++i)
                {
                    refe.Retain();
                }

                // 一時的に使用したので、そのぶんを解除する
                for (int i = 0; i < numReference; ++i)
                {
                    ReleaseLoadReference(loadReference.Name);
                }
            }

            return refe;
        }
        
        bool IsConverting(DisposableReference<LoadType> load)
        {
            // Matches by name, so different download objects for the same bundle block each other.
            return convertingList.Exists((l) => l.Name == load.Name);
        }

        IEnumerator ConvertReferenceAsync(
            DisposableReference<LoadType> loadReference,
            Action<DisposableReference<DisposableAssetBundle>> onComplete,
            Action<System.Exception> onError
        ) {
            // If the bundle is already loaded, it is returned unchanged and no holds move from the
            // download.
            DisposableReference<DisposableAssetBundle> refe = FindAssetBundleReference(loadReference.Name);

            if (refe != null)
            {
                onComplete(refe);
                yield break;
            }

            if (loadReference.IsDisposed)
            {
                throw new Exception("asset bundle load is already disposed : " + loadReference.Name);
            }

            // The bundle can be taken only once its bytes are there.
            while (!loadReference.Content.IsPreDone)
            {
                yield return null;
            }

            AssetBundle assetBundle = null;
            System.Exception e = null;

            // The callbacks set one of the two locals, which the loop below polls each frame.
            loadReference.Content.LoadAssetBundleAsync(
            (ab) =>
            {
                assetBundle = ab;
            },
            (error) =>
            {
                e = error;
            });

            while (assetBundle == null && e == null)
            {
                yield return null;
            }

            // On error no bundle entry is added, and the download keeps its holds for the caller
            // to release.
            if (e != null)
            {
                onError(e);
            } else {
                Debug.LogFormat("LoadAssetBundleAsync done {0}", assetBundle.name);
                if (assetBundle == null)
                {
                    throw new ArgumentException(
                        string.Format("'assetBundle' is null. {0}", loadReference.Name));
                }

                var ab = new DisposableAssetBundle(assetBundle);
                refe = new DisposableReference<DisposableAssetBundle>(loadReference.Name, ab);
                bundleReferences.Add(refe.Name, refe);

                // Read once before the loop below, because each ReleaseLoadReference can lower the
                // download's Reference.
                int numReference = loadReference.Reference;

                // loadReferenceの数だけ新たに参照を作る
                for (int i = 0; i < numReference; ++i)
                {
                    refe.Retain();
                }

                // 一時的に使用したので、そのぶんを解除する
                for (int i = 0; i < numReference; ++i)
                {
                    ReleaseLoadReference(loadReference.Name);
                }
                // Called after the bundle is registered, so operations waiting in IsConverting
                // find it in bundleReferences.
                onComplete(refe);
            }
        }

        /// <summary>
        /// Creates the download only if the name has none; the caller then adds its own hold with
        /// Retain.
        /// </summary>
        DisposableReference<LoadType> FindOrCreateLoadReference(string assetBundleName)
        {
            DisposableReference<LoadType> refe = null;

            // ロード一覧になかったら、新しく追加してロードを開始する。
            if (!loadReferences.TryGetValue(assetBundleName, out refe))
            {
                // The URL is baseURL, then "/", then the bundle name joined under the bundle
                // folder.
                var url = new Uri(this.baseURL + "/" + Path.Combine(AssetBundlePath.Base, assetBundleName));

                var load = new LoadType();
                refe = new DisposableReference<LoadType>(assetBundleName, load);
                loadReferences.Add(assetBundleName, refe);

                Debug.LogFormat("FindOrCreateLoadReference() : {0}", assetBundleName);
                // Passes the manifest's hash for the bundle to the load, which uses it to look up
                // or fill the cache.
                load.LoadFromCacheOrDownload(url, manifest.GetAssetBundleHash(assetBundleName));
            }

            return refe;
        }
        
        /// <summary>
        /// Per-frame hook that ticks every active download, including the manifest's, so each
        /// LoadType advances its work.
        /// </summary>
        void Update()
        {
            if (loadReferences.Count == 0)
            {
                return;
            }

            foreach (var refe in loadReferences.Values)
            {
                refe.Content.Update();
            }
        }
        
        /// <summary>
        /// Releases one hold on the bundle and one on each dependency, matching the holds LoadAsset
        /// leaves on them. Does nothing before the manifest exists.
        /// </summary>
        public override void UnloadAssetBundle(string assetBundleName)
        {
            if (manifest == null)
            {
                return;
            }

            ReleaseBundleReference(assetBundleName);

            foreach (var name in manifest.GetAllDependencies(assetBundleName))
            {
                ReleaseBundleReference(name);
            }
        }

        /// <summary>
        /// Throws rather than returning a default hash when there is no manifest.
        /// </summary>
        public override UnityEngine.Hash128 VersionHash(string assetBundleName)
        {
            if (manifest == null)
            {
                throw new System.Exception("AssetBundle Manager: No Manifest");
            }

            return manifest.GetAssetBundleHash(assetBundleName);
        }
        
        /// <summary>
        /// ダウンロード中のアセットバンドルにエラーを渡す
        /// </summary>
        public override void ReportGlobalError(System.Exception ex)
        {
            // Forwards the error to each active download, which decides what to do with it.
            foreach (var refe in loadReferences.Values)
            {
                refe.Content.ReportGlobalError(ex);
            }
        }

        /// <summary>
        /// Forwards the application's pause state to each active download.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            foreach (var refe in loadReferences.Values)
            {
                refe.Content.OnPause(pauseStatus);
            }
        }
    }

}
