/*
 * Shows a retry window after a network error and keeps retrying the failed request every three
 * seconds, waiting instead while the device reports no connection, until a retry succeeds. Only
 * one handler runs at a time; new timeouts are ignored while one is retrying or an error window is
 * showing.
 */
using ZaldeTia;
using Api;
using UnityEngine;
using UniRx;
using System;

public class NetworkTimeoutHandler : IDisposable
{
    #region Static Function
    static NetworkTimeoutHandler instance = null;
    static bool isRetrying = false;
    static TimeSpan retryInterval = TimeSpan.FromSeconds(3);

    public static void Execute(HTTPErrorResponse res)
    {
        if (isRetrying || ErrorHandler.Showing)
            return;
        instance = new NetworkTimeoutHandler(res);
    }

    public static void DisposeIfExists()
    {
        if (instance != null) instance.Dispose();
    }
    #endregion

    RetryWindow window;

    private NetworkTimeoutHandler(HTTPErrorResponse res)
    {
        isRetrying = true;
        window = SingletonBehaviour<UIManager>.Instance.PresentUI<RetryWindow>("RetryWindow",null);
        // Binds this handler and, below, the re-attempt timers to the window's lifetime.
        this.AddTo(window);
        window.Initialize();
        AutoRetry(res);
    }

    /// <summary>
    /// 手動リトライ時に呼ばれる
    /// </summary>
    public void Dispose()
    {
        isRetrying = false;
        window.Close();
    }

    void AutoRetry(HTTPErrorResponse res)
    {
        if (IsInternetReachable())
        {
            res.ScheduleRetry(retryInterval, RetryResult);
        }
        else
        {
            ScheduleReAttempt(res);
        }
    }

    void ScheduleReAttempt(HTTPErrorResponse res)
    {
        Observable.Timer(retryInterval)
            .Subscribe(_ => AutoRetry(res))
            .AddTo(window);
    }

    void RetryResult(HTTPResponse res)
    {
        // A failed retry loops back through the reachability check; any other response ends the
        // cycle.
        if (res is HTTPErrorResponse)
            AutoRetry(res as HTTPErrorResponse);
        else
            Dispose();
    }

    bool IsInternetReachable()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
}
