/*
 * Base for error handlers: construction aborts all running game work and tells the scene about the
 * error, the static Showing flag allows one error window at a time, and closing that window calls
 * Dispose, which clears the flag.
 */
using UnityEngine;
using System;

public abstract class ErrorHandler : IDisposable
{
	protected int? errorCode;
	protected ErrorWindow window;
	protected string message = string.Empty;
	protected string detail = string.Empty;

    protected ErrorHandler()
    {
        SingletonBehaviour<GameController>.Instance.AbortAll();
        SceneController.Current.OnError();
    }

    public static bool Showing
    {
        get;
        protected set;
    }

	protected virtual void OpenWindow<T>(string name) where T : ErrorWindow
	{
		// A later error is only logged.
		if (Showing) {
			Debug.LogWarning("Different error in View.\nIgnoring: "+message+"\n\n"+detail);
			return;
		}

		Showing = true;
		SceneController.Current.UnlockInput();
		window = SingletonBehaviour<UIManager>.Instance.PresentUI<T>(name,null);
		window.Initialize(message, detail, errorCode);
		window.OnDisappeared = Dispose;
	}

	public virtual void Dispose() {
		window.Close();
		Showing = false;
	}
}
