using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using ZaldeTia;

/// <summary>
/// Job 12, errors: an error answer reaches ServerErrorHandler, whose dialog restarts the scene on OK; a queued request
/// that times out reaches NetworkTimeoutHandler, whose retry dialog sends it again and closes once it is answered.
/// An exception in the log reaches ClientErrorHandler, which posts one report and opens the error dialog.
/// </summary>
public class ServerErrorTests : SceneTest
{
	[Fact]
	public void AnErrorAnswerOpensTheErrorDialogAndItsOkRestartsTheScene()
	{
		StartScene("Title");
		RunUntil(() => SceneController.Current is TitleController && SceneController.Current.Loaded, "the title scene is loaded");
		var title = SceneController.Current;

		// The server holds no avatar 999, so it answers 404.
		Api.AvatarApi.Show(999);
		RunUntil(() => ErrorHandler.Showing, "the error dialog shows");
		var dialog = (ErrorWindow)UnityEngine.Object.FindObjectOfType(typeof(ErrorWindow));
		RunUntil(() => !dialog.IsAnimating, "the error dialog has appeared");
		dialog.OnOKButton();

		RunUntil(() => SceneController.Current != title && SceneController.Current is TitleController && SceneController.Current.Loaded,
			"the title scene has started again");
		Assert.False(ErrorHandler.Showing);
		Assert.False(dialog);
		Assert.Empty(Exceptions);
	}

	[Fact]
	public void AQueuedRequestThatTimesOutOpensTheRetryDialog_WhichSendsItAgainAndTheQueueMovesOn()
	{
		StartScene("Title");
		RunUntil(() => SceneController.Current is TitleController && SceneController.Current.Loaded, "the title scene is loaded");

		using (var network = new Wire { Answer = n => n == 0 ? 0 : 200 }) {
			// The write waits in the queue behind the ping, so its timeout is set before it is sent.
			bool pinged = false, written = false, next = false;
			Api.GameApi.Ping().Done(_ => pinged = true);
			ServerApi.Request(Wire.Path + "write", HTTPMethods.Post, onSuccess: _ => written = true).SetTimeout(TimeSpan.FromSeconds(1));
			Api.GameApi.Ping().Done(_ => next = true);

			RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(RetryWindow)), "the retry dialog shows");
			Assert.True(pinged);
			Assert.False(written || next);

			RunUntil(() => written && next && !UnityEngine.Object.FindObjectOfType(typeof(RetryWindow)),
				"the retry is answered, the dialog closes and the queue moves on");
			Assert.Equal(2, network.RequestIds.Count);
			Assert.NotEmpty(network.RequestIds[0]);
			Assert.Equal(network.RequestIds[0], network.RequestIds[1]);
			Assert.Empty(Exceptions);
		}
	}

	[Fact]
	public void AnExceptionInAFrameIsReportedToTheServerAndOpensTheErrorDialog()
	{
		StartScene("Title");
		RunUntil(() => SceneController.Current is TitleController && SceneController.Current.Loaded, "the title scene is loaded");
		var log = new List<string>();
		Application.LogCallback onLog = (message, trace, type) => { lock (log) log.Add(message); };
		Application.logMessageReceivedThreaded += onLog;

		// A script's coroutine fails; the engine logs the exception and GameController.OnLogCallback hands it on.
		SceneController.Current.StartCoroutine(Fail());
		RunUntil(() => { lock (log) return log.Exists(m => m.StartsWith("<= 200 ") && m.Contains("/api/game/client_error_report")); },
			"the error report is answered");
		Application.logMessageReceivedThreaded -= onLog;
		Assert.Single(log, m => m.StartsWith("=> Post http://localhost:3000/api/game/client_error_report?message=InvalidOperationException:+a+script+failed&"));
		Assert.Single(Exceptions);

		Assert.True(ErrorHandler.Showing);
		var dialog = (ErrorWindow)UnityEngine.Object.FindObjectOfType(typeof(ErrorWindow));
		dialog.OnOKButton();
		RunUntil(() => !dialog, "the error dialog closes");
		Assert.False(ErrorHandler.Showing);
	}

	static System.Collections.IEnumerator Fail()
	{
		yield return null;
		throw new InvalidOperationException("a script failed");
	}
}
