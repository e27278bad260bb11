/*
 * Reports an unexpected client error to the server, shows it in the error window under a fixed
 * code, and restarts the current scene once that window is dismissed unless Title is active.
 * Execute builds the handler on the main thread and loads Title if building fails.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using System;
using Api;

public class ClientErrorHandler : ErrorHandler
{
    public ClientErrorHandler(string errorMessage, string trace)
        : base()
    {
        // Showing is checked before OpenWindow sets it, so an error raised while a window is
        // already open is not reported.
        if (!Showing) GameApi.ClientErrorReport(errorMessage, trace);
        errorCode = 100;
        message= Localization.Get("ErrorWindow.ClientError");
        detail = (errorMessage+"\n"+trace);
		OpenWindow<ErrorWindow>("ErrorWindow");
    }

    #region static
    public static void Execute(string message, string trace)
    {
        Scheduler.MainThread.Schedule(() =>
        {
            try
            {
                new ClientErrorHandler(message, trace);
            }
            catch (Exception ex)
            {
                Debug.LogWarning(ex.Message + ex.StackTrace);
                SceneManager.LoadScene("Title");
            }
        });
    }
    #endregion
    public override void Dispose()
    {
        base.Dispose();
        if (SceneManager.GetActiveScene().name != "Title")
            SceneController.Current.Restart();

    }
}
