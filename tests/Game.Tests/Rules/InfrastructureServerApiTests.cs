/*
 * Exercises ServerApi's queue, Request-Id header, re-sign-in, refusal handling, timeouts and 304
 * cache. It calls endpoints under the Rules path and a local Wire stub, and learns what was sent
 * and received from the Unity log. The constructor starts the harness, subscribes to the log,
 * saves the game's global handlers through Calls, and installs handlers that record errors and
 * timeouts. Each recorded timeout is also passed on to the per-test onTimeout hook. Dispose puts
 * the saved handlers back and clears the API. Log lines for sent requests start with "=> " and
 * lines for answers start with "<= " and the status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniPromise;
using UnityEngine;
using Xunit;
using ZaldeTia;

/// <summary>
/// Rules of the game's gateway to its server (ServerApi, ApiRequest, ApiRequestQueue, ApiResponseCacher) that
/// every job's calls rest on: queue order, Request-Id, re-sign-in, refusals and timeouts, the 304 stash.
/// </summary>
public class InfrastructureServerApiTests : IDisposable
{
	const string Rules = "/rules/infrastructure/";
	readonly List<string> log = new List<string>();
	readonly List<HTTPErrorResponse> errors = new List<HTTPErrorResponse>();
	readonly List<HTTPErrorResponse> timeouts = new List<HTTPErrorResponse>();
	/// <summary>
	/// Saved before ServerApi.Initialize replaces them, so that Dispose can restore the game's own
	/// handlers.
	/// </summary>
	readonly Action<HTTPErrorResponse> errorHandler, timeoutHandler;
	/// <summary>
	/// A test replaces this when it must act on a timeout; the default does nothing beyond the
	/// recording done in the constructor.
	/// </summary>
	Action<HTTPErrorResponse> onTimeout = _ => { };

	public InfrastructureServerApiTests()
	{
		GameHarness.Start();
		Application.logMessageReceived += OnLog;
		errorHandler = Calls.ErrorHandler;
		timeoutHandler = Calls.TimeoutHandler;
		ServerApi.Initialize(errors.Add, res => { timeouts.Add(res); onTimeout(res); });
	}

	public void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		ServerApi.Initialize(errorHandler, timeoutHandler);
		ServerApi.Clear();
	}

	void OnLog(string message, string trace, LogType type)
	{
		log.Add(message);
	}

	bool Sent(string pathAndQuery)
	{
		// A request counts as sent once some log line starting "=> " ends with its path and query.
		return log.Any(l => l.StartsWith("=> ") && l.EndsWith(pathAndQuery));
	}

	/// <summary>
	/// The three cases: a plain queued request waits, a concurrent one does not wait, and
	/// ForceConcurrent makes a queued one go at once.
	/// </summary>
	[Theory]
	[InlineData(false, false, true)]
	[InlineData(true, false, false)]
	[InlineData(false, true, false)]
	public void AQueuedRequestIsSentOnlyOnceTheOneBeforeIsAnswered_AConcurrentOrForcedOneAtOnce(bool concurrent, bool forceConcurrent, bool waits)
	{
		ServerApi.ForceConcurrent = forceConcurrent;
		var done = 0;

		ServerApi.Request(Rules + "ok?first", onSuccess: _ => done++, concurrent: concurrent);
		ServerApi.Request(Rules + "ok?second", onSuccess: _ => done++, concurrent: concurrent);
		// Read straight after both calls, before any answer is processed, so it is true only if
		// the second request skipped the queue.
		var secondSentAtOnce = Sent("ok?second");
		GameHarness.RunUntil(() => done == 2, 5000);

		Assert.Equal(waits, !secondSentAtOnce);
	}

	[Theory]
	[InlineData(HTTPMethods.Post, false, true)]
	[InlineData(HTTPMethods.Get, false, false)]
	[InlineData(HTTPMethods.Post, true, false)]
	public void OnlyAQueuedWriteCarriesARequestId(HTTPMethods method, bool concurrent, bool carries)
	{
		using (var wire = new Wire()) {
			var done = false;
			ServerApi.Request(Wire.Path + "write", method, onSuccess: _ => done = true, concurrent: concurrent);
			GameHarness.RunUntil(() => done, 5000);

			// Each case makes exactly one call, so the wire sees exactly one request. Only a
			// queued POST is expected to carry a non-empty id.
			Assert.Equal(carries, !string.IsNullOrEmpty(wire.RequestIds.Single()));
		}
	}

	[Fact]
	public void AQueuedWriteThatTimesOutGoesToTheTimeoutHandler_HoldsTheQueue_AndIsRetriedWithItsRequestId()
	{
		using (var wire = new Wire()) {
			// The wire's first answer sleeps 1.5 s, which is past the 300 ms timeout set on the
			// write; every later answer comes at once.
			wire.Answer = n => { if (n == 0) System.Threading.Thread.Sleep(1500); return 200; };
			onTimeout = res => {
				// The retry gets 20 s, so the second attempt is answered instead of timing out
				// again.
				res.Request.SetTimeout(TimeSpan.FromSeconds(20));
				res.ScheduleRetry(TimeSpan.Zero);
			};
			var done = 0;

			ServerApi.Request(Rules + "ok?first", onSuccess: _ => done++);
			ServerApi.Request(Wire.Path + "write", HTTPMethods.Post, onSuccess: _ => done++)
				.SetTimeout(TimeSpan.FromMilliseconds(300));
			ServerApi.Request(Rules + "ok?next", onSuccess: _ => done++);
			GameHarness.RunUntil(() => done == 3, 5000);

			Assert.Single(timeouts);
			Assert.Empty(errors);
			// The write's 200 appears in the log before ok?next is sent. So the queue held the
			// third request back while the write timed out and was retried.
			Assert.True(log.FindIndex(l => l.StartsWith("<= 200") && l.Contains(Wire.Path + "write ")) < log.FindIndex(l => l.StartsWith("=> ") && l.EndsWith("ok?next")));
			Assert.Equal(2, wire.RequestIds.Count);
			Assert.NotEmpty(wire.RequestIds[0]);
			// The retried write carries the same Request-Id as its first attempt.
			Assert.Equal(wire.RequestIds[0], wire.RequestIds[1]);
		}
	}

	[Fact]
	public void AConcurrentRequestThatTimesOutGoesToItsOwnErrorHandler()
	{
		using (var wire = new Wire()) {
			wire.Answer = n => { System.Threading.Thread.Sleep(1500); return 200; };
			var timeout = BestHTTP.HTTPManager.RequestTimeout;
			// Lowered only around the Request call and restored in the finally block. The test
			// expects the request to keep the 300 ms it was built with, against the wire's 1.5 s
			// delay.
			BestHTTP.HTTPManager.RequestTimeout = TimeSpan.FromMilliseconds(300);
			HTTPErrorResponse failed = null;
			try {
				ServerApi.Request(Wire.Path + "read", onError: res => { failed = res; return false; }, concurrent: true);
			} finally {
				BestHTTP.HTTPManager.RequestTimeout = timeout;
			}
			GameHarness.RunUntil(() => failed != null, 5000);

			Assert.True(failed.TimedOut);
			// Neither recording list fills, so the timeout reached only the request's own onError.
			Assert.Empty(timeouts);
			Assert.Empty(errors);
		}
	}

	[Fact]
	public void OneSignInServesEveryRequestRefusedWhileItRuns()
	{
		// A session dated long past: both concurrent requests are refused with 401, and one
		// sign-in is expected to serve them both.
		ServerApi.SetAccessToken(new ApiSession("stale", "2000-01-01 00:00:00 +00:00"));
		var done = 0;

		ServerApi.Request(Rules + "ok?first", onSuccess: _ => done++, concurrent: true);
		ServerApi.Request(Rules + "ok?second", onSuccess: _ => done++, concurrent: true);
		GameHarness.RunUntil(() => done == 2, 5000);

		Assert.Equal(2, log.Count(l => l.StartsWith("<= 401") && l.Contains(Rules + "ok?")));
		Assert.Equal(1, log.Count(l => l.StartsWith("<= 200") && l.Contains("/authenticator/sign_in ")));
	}

	/// <summary>
	/// Conflict rejects with ServerConflict carrying the plain body, with no retry and no global
	/// handler. Locked is retried once, then rejects with the JSON message and reaches the global
	/// handler. Broken rejects at once and reaches the global handler.
	/// </summary>
	[Theory]
	[InlineData("conflict", typeof(ServerConflict), "already taken", 0, false)]
	[InlineData("locked", typeof(Exception), "{\"message\":\"the town is busy\"}", 1, true)]
	[InlineData("broken", typeof(Exception), "{\"message\":\"broken\"}", 0, true)]
	public void ARefusedWriteRejects_AConflictWithItsMessageAlone_ALockOnlyAfterOneRetry(string path, Type rejection, string message, int retries, bool reachesGlobalHandler)
	{
		ServerApi.SetAccessToken(GameHarness.Await(Api.GameApi.Authenticate(), 5000));

		// Await throws, and the promise's own rejection is read from the InnerException of that
		// throw.
		var failure = Assert.Throws<Exception>(() => GameHarness.Await(Calls.PostTo(Rules + path), 5000)).InnerException;

		Assert.IsType(rejection, failure);
		Assert.Equal(message, failure.Message);
		Assert.Equal(retries, log.Count(l => l.StartsWith("Retrying: ") && l.EndsWith(Rules + path)));
		Assert.Equal(reachesGlobalHandler, errors.Any());
	}

	[Fact]
	public void ANotModifiedAnswerGivesTheObjectOfTheLastFullAnswer()
	{
		using (var wire = new Wire()) {
			// The second call (n == 1) is answered with 304; the first and third calls get full
			// answers.
			wire.Answer = n => n == 1 ? 304 : 200;

			var first = GameHarness.Await(Calls.GetFrom<Dictionary<string, int>>(Wire.Path + "data"), 5000);
			var unchanged = GameHarness.Await(Calls.GetFrom<Dictionary<string, int>>(Wire.Path + "data"), 5000);
			var changed = GameHarness.Await(Calls.GetFrom<Dictionary<string, int>>(Wire.Path + "data"), 5000);

			// Same compares references, so the 304 call gives back the very object parsed from the
			// first answer.
			Assert.Same(first, unchanged);
			Assert.Equal(2, changed["n"]);
		}
	}

	/// <summary>The game's own request helpers, reached as its Api classes reach them; and its global handlers.</summary>
	class Calls : ServerApi
	{
		/// <summary>
		/// Exposes the global handlers so that the constructor can save them and Dispose can put
		/// them back.
		/// </summary>
		public static Action<HTTPErrorResponse> ErrorHandler { get { return OnErrorGlobal; } }
		public static Action<HTTPErrorResponse> TimeoutHandler { get { return OnTimeoutGlobal; } }

		public static Promise<HTTPResponse> PostTo(string path)
		{
			return Post(path);
		}

		public static Promise<T> GetFrom<T>(string path)
		{
			return Get<T>(path);
		}
	}
}
