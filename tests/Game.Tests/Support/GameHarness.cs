using System;
using System.IO;
using UniPromise;
using UnityEngine;

/// <summary>
/// What every test of a job needs: the engine anew, data paths in a fresh folder, the game pointed at
/// this machine through its own Local environment, the game-server stand-in on that address, and frames
/// run until a promise or a condition settles.
/// </summary>
public static class GameHarness
{
	static GameServer.Server server;

	/// <summary>The server stand-in, whose Received tells each request with its form fields.</summary>
	public static GameServer.Server Server
	{
		get { return server; }
	}

	public static string ServerData
	{
		get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"); }
	}

	public static void Start()
	{
		Engine.Reset();
		// UniRx makes its dispatcher on first use from the main thread; a test runs on a pool thread.
		UniRx.MainThreadDispatcher.Initialize();
		// The game's one SQLite connection would stay open on the last test's file.
		LocalDataBase.DataService.ClearDBFile();
		Engine.DataRoot = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Engine.DataRoot);
		// As the Player does: a build for this machine (Game.UpdateAppEnvironment drops back to the default).
		AppConfig.Environment.Default = AppEnvironment.Option.Local;
		AppConfig.Environment.MemoryOverride(AppEnvironment.Option.Local);
		// As the Player does: the outside sites that the code fetches from are the server stand-in (its sockets on the next port).
		var api = new Uri(ApiConfig.BaseUrl);
		BestHTTP.HTTPManager.Hosts[new Uri(OfficialSite.TermOfServiceURL).Authority] = api.Authority;
		BestHTTP.HTTPManager.Hosts[new Uri(SocketConfig.BaseUrl).Authority] = api.Host + ":" + (api.Port + 1);
		ServerApi.Clear();
		// The game's file queue outlives the engine: a read or write of the last test, whose answer on the main thread
		// went with the engine, would hold every later one (avatars' atlases read from the disk cache never ready).
		IODispatcher.Reset();
		if (server == null) {
			StartServer();
		}
	}

	// The game's Local environment names port 3000, so test runs on one machine take turns: a second local port
	// held for the life of the test process, then port 3000 once whoever else holds it lets go.
	static System.Net.Sockets.TcpListener turn;

	static void StartServer()
	{
		for (var waited = 0; turn == null; waited++) {
			try {
				turn = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 39999);
				turn.Start();
			} catch (System.Net.Sockets.SocketException) {
				turn = null;
				if (waited > 900) throw;
				System.Threading.Thread.Sleep(1000);
			}
		}
		for (var waited = 0; ; waited++) {
			try {
				server = new GameServer.Server("http://localhost:3000/", ServerData);
				server.Start();
				return;
			} catch (System.Net.Sockets.SocketException) {
				if (waited > 120) throw;
				System.Threading.Thread.Sleep(1000);
			}
		}
	}

	/// <summary>Starts anew and loads the game's data as the boot does (sign-in, master, operation, event data, the user).</summary>
	public static UserModel LoadGame()
	{
		Start();
		Game.Load();
		RunUntil(() => Game.IsReady, 5000);
		return Game.User;
	}

	/// <summary>Runs frames until the promise settles; returns its value or throws its failure.</summary>
	public static T Await<T>(Promise<T> promise, int maxFrames = 900)
	{
		var settled = false;
		var value = default(T);
		Exception failure = null;
		promise.Done(v => { value = v; settled = true; })
			.Fail(e => { failure = e; settled = true; })
			.Disposed(() => { failure = new OperationCanceledException("promise disposed"); settled = true; });
		RunUntil(() => settled, maxFrames);
		if (failure != null) throw new Exception("promise failed", failure);
		return value;
	}

	/// <summary>
	/// Runs frames until the condition holds; fails the test when it never does. Past maxFrames, frames go on
	/// more slowly until 20 seconds have passed, for a slow machine's first requests.
	/// </summary>
	public static void RunUntil(Func<bool> condition, int maxFrames = 900)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		for (var i = 0; !condition(); i++) {
			if (i >= maxFrames && clock.Elapsed.TotalSeconds > 20) {
				throw new TimeoutException("condition not met after " + i + " frames");
			}
			Engine.Frame();
			System.Threading.Thread.Sleep(i < maxFrames ? 1 : 20);
		}
	}
}
