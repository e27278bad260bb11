using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// A test that starts a scene of the game as the Player does, with the game-server stand-in on this machine
/// (port 3000, the Local environment's), and runs frames until what it waits for has happened. The exceptions
/// that reach the log are kept: a scene that works logs none.
/// </summary>
public abstract class SceneTest : IDisposable
{
	protected readonly List<string> Exceptions = new List<string>();

	// The requests the game sent, as HTTPLogger logs them less its arrow and host: "=> Patch
	// http://localhost:3000/api/avatars/1?name=…" as "Patch /api/avatars/1?name=…".
	protected readonly List<string> Requests = new List<string>();

	// The requests sent, each as its method and path without the query ("Patch /api/avatars/1").
	protected List<string> RequestPaths
	{
		get { return Requests.Select(r => r.Split('?')[0]).ToList(); }
	}

	// The tips that the first time of a step shows, closed once each (a window stays open while its backdrop fades).
	static readonly HashSet<SupplementTutorialWindow> tipsClosed = new HashSet<SupplementTutorialWindow>();

	// The game's caches of assets that outlive scenes, as on a device; a test's engine starts without those assets.
	static readonly Type[] AssetCaches = { typeof(AssetPool), typeof(TradeShipResources) };

	protected SceneTest()
	{
		GameHarness.Start();
		foreach (var cache in AssetCaches)
			cache.GetField("instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
		// The last test's scene controller would stay the current one, destroyed but still "is" its type.
		typeof(SceneController).GetProperty("Current").SetValue(null, null);
		// The last test's error window, left open, would hold every later scene (SceneController.Start waits on it).
		typeof(ErrorHandler).GetProperty("Showing").SetValue(null, false);
		tipsClosed.Clear();
		Application.logMessageReceived += OnLog;
	}

	public void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		Engine.Reset();
	}

	protected virtual void OnLog(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Exception)
			Exceptions.Add(condition + "\n" + stackTrace);
		if (condition.StartsWith("=> "))
			Requests.Add(condition.Substring(3).Replace("http://localhost:3000", ""));
	}

	/// <summary>The user reads the tips of a first visit to the end and closes them; true, to run before a condition.</summary>
	protected static bool CloseTips()
	{
		foreach (var tip in UnityEngine.Object.FindObjectsOfType<SupplementTutorialWindow>().Where(w => w.IsOpen && !w.IsAnimating && tipsClosed.Add(w)))
			tip.OnCloseButtonClicked();
		return true;
	}

	protected static void StartScene(string scene)
	{
		Player.SceneBuilder.Start(scene);
	}

	/// <summary>
	/// The Ingame scene, ready: loaded, and the first polling answered (it counts the stand-in's one visitor), so
	/// that no request is on its way when the scene moves on.
	/// </summary>
	protected static IngameController ReadyIngame()
	{
		StartScene("Ingame");
		RunUntil(() => IngameController.Instance != null && IngameController.Instance.Loaded && Game.User.popularity.visitorCount == 1,
			"the Ingame scene is ready", 60);
		return IngameController.Instance;
	}

	/// <summary>Runs frames until the icons that fly to the HUD (a reward, goods collected) have landed.</summary>
	protected static void RunUntilIconsLanded()
	{
		RunUntil(() => UnityEngine.Object.FindObjectsOfType<HomingIcon>().Length == 0, "the icons have landed");
	}

	/// <summary>
	/// Runs frames until done is true; fails once the seconds have passed both in the game's time and on the clock (the
	/// server answers in real time; a slow machine runs fewer frames a second).
	/// </summary>
	protected static void RunUntil(Func<bool> done, string what, double seconds = 20)
	{
		var clock = Stopwatch.StartNew();
		var start = Time.realtimeSinceStartup;
		while (!done())
		{
			Assert.False(Engine.HasQuit, "The game quit before " + what);
			Assert.True(clock.Elapsed.TotalSeconds < seconds || Time.realtimeSinceStartup - start < seconds, "Not within " + seconds + " s: " + what);
			Engine.Frame();
			Thread.Sleep(1);
		}
	}
}
