/*
 * Holds the game state in one static instance whose static properties expose session, environment,
 * master data and user. Load disposes the current instance, creates a new one and starts Download,
 * returning the loader's progress at once. Download chains: fetch the environment and sync
 * GameTime, authenticate and store the session, load Mst, Opr, Evt and Ag concurrently, then
 * Modernize, and finally build the UserModel and set isReady. Until that last step some properties
 * are still null; IsReady tells when all are set.
 */
using Data;
using UnityEngine;

using UniRx;
using System;

public class Game: System.IDisposable
{
    private CompositeDisposable disposables = new CompositeDisposable();
    private ApiSession          session;
    private Model.Env           env;
    private Model.Mst           mst;
    private Model.Opr           opr;
    private Model.Evt           evt;
    private Model.Ag            ag;
    private Model.Modernize     modernize;
    private UserModel           user;
    private bool                isReady;

    public Game()
    {
    }

    /// <summary>
    /// Created eagerly so the static properties return null or false, rather than throwing, before
    /// the first Load.
    /// </summary>
    private static Game instance = new Game();

    public static IProgressive Load()
    {
        if (instance != null) {
            // Disposes the previous instance's download chain, which was added to its disposables.
            instance.Dispose();
        }

        instance = new Game();

        return instance.Download();
    }


    public static ApiSession        Session { get { return instance.session; } }
    public static Model.Env             Env { get { return instance.env; } }
    public static Model.Mst             Mst { get { return instance.mst; } }
    public static Model.Opr             Opr { get { return instance.opr; } }
    public static Model.Evt             Evt { get { return instance.evt; } }
    public static Model.Ag              Ag { get { return instance.ag; } }
    /// <summary>
    /// Reads through mst, so it throws NullReferenceException before the master data has arrived.
    /// </summary>
    public static Model.GameConfig   Config { get { return instance.mst.Config; } }
    public static Model.Modernize   Modernize { get { return instance.modernize; } }
    public static UserModel             User { get { return instance.user; } }
    public static bool               IsReady { get { return instance.isReady; } }

    private IProgressive Download()
    {
        var loader = new GameDataDownloader(7);

        // Taken before the environment request so ApplyEnv can measure the round trip.
        var then = DateTime.Now;

        loader
            .Env()
            .Then(env => ApplyEnv(env, then))
            .Then(env => loader.Authenticate().Done(ApplySession))
            .Done(ses => {
                // Raised after authentication for the parallel loads and lowered again once
                // loading ends.
                ServerApi.ForceConcurrent = true;
            })
            .Then(ses => UniPromise.Promises.AllDone(
                loader.Mst(this.env.LatestMstRevision).Done(mst => { this.mst = mst; }).AsUnit(),
                loader.Opr().Done(opr => { this.opr = opr; }).AsUnit(),
                loader.Evt().Done(evt => { this.evt = evt; }).AsUnit(),
                loader.Ag().Done(ag => { this.ag = ag; }).AsUnit()
          ))
            .Then(_ => loader.Modernize().Done(m => { this.modernize = m; }))
            .Done(_ => {
                ServerApi.ForceConcurrent = false;
                loader.Dispose();

                // Needs both modernize and mst, so it runs only after both loads have finished.
                this.user = new UserModel(modernize, this.mst);

                isReady = true;
            })
            .AddTo(this.disposables)
        ;

        return loader.Progress;
    }

    /// <summary>
    /// A round trip over 15 seconds discards the timing and refetches the environment with a fresh
    /// timestamp, repeating until one is fast enough; env is replaced on every attempt.
    /// </summary>
    private UniPromise.Promise<Model.Env> ApplyEnv(Data.Env data, DateTime then)
    {
        env = new Model.Env(data);

        var latency = DateTime.Now - then;
        if (latency > TimeSpan.FromSeconds(15)) {
            var newThen = DateTime.Now;
            return Api.GameApi.Environment().Then(newEnv => ApplyEnv(newEnv, newThen));
        } else {
            // Half the round trip is taken as one-way delay: a 400 ms round trip sets BaseTime to
            // server time plus 200 ms.
            var fakeLatency = latency.TotalMilliseconds / 2.0;

            GameTime.BaseTime = env.ServerTime + TimeSpan.FromMilliseconds(fakeLatency);

            ZaldeTia.HTTPLogger.Log("GameTime: " + GameTime.Now + "\nNetwork Latency: " + (int)fakeLatency + "ms");

            return new UniPromise.ResolvedPromise<Model.Env>(env);
        }
    }


    /// <summary>
    /// The session is stored and its access token set before the analytics login events fire.
    /// </summary>
    private void ApplySession(ApiSession session)
    {
        this.session = session;

        ServerApi.SetAccessToken(session);

        MetapsHelper.TrackEventLogin();
        FaceBookHelper.AppEventLogin();
        AdjustHelper.Initialize();
        AdjustHelper.AppEventLogin();
    }


    public static UniPromise.Promise<bool> CheckAccess()
    {
        return Api.GameApi.CheckAccess();
    }

    /// <summary>
    /// Clears the in-memory override, asks the version endpoint, forces Production when the
    /// endpoint reports "review", then applies the answer and returns AppConfig.Environment.
    /// </summary>
    public static UniPromise.Promise<AppEnvironment> UpdateAppEnvironment(bool ignoreError = false)
    {
        AppConfig.Environment.ResetMemoryOverride();

        return Api.GameApi.CheckVersionEndpoint(ignoreError).Select(appEnv => {
            if (appEnv.endpoint == "review") {
                AppConfig.Environment.Current = AppEnvironment.Option.Production;
            }

            AppConfig.Environment.Update(appEnv);

            return AppConfig.Environment;
        });
    }


    /// <summary>
    /// Only disposes the pending promise chain; the loaded fields are left as they are.
    /// </summary>
    public void Dispose()
    {
        disposables.Dispose();
    }
}
