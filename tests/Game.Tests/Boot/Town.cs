using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

/// <summary>
/// Starts the home town (the Ingame scene) as the Player does and runs frames until it is in its normal
/// state; keeps the requests that the server stand-in prints.
/// </summary>
static class Town
{
	static readonly List<string> requests = new List<string>();

	public static void Start()
	{
		GameHarness.Start();
		Listen();
		Player.SceneBuilder.Start("Ingame");
		GameHarness.RunUntil(() => IsNormal, 10000);
	}

	public static bool IsNormal
	{
		get { return IngameController.Instance != null && IngameController.Instance.ReactiveState.Value == IngameController.SceneState.State.Normal; }
	}

	/// <summary>The requests the server got since the town was started, as "GET /api/polling".</summary>
	public static List<string> Requests
	{
		get { lock (requests) return requests.ToList(); }
	}

	static void Listen()
	{
		lock (requests) requests.Clear();
		if (!(Console.Out is Recorder)) Console.SetOut(new Recorder(Console.Out));
	}

	sealed class Recorder : TextWriter
	{
		readonly TextWriter inner;

		public Recorder(TextWriter inner) { this.inner = inner; }

		public override Encoding Encoding { get { return inner.Encoding; } }

		public override void Write(char value) { inner.Write(value); }

		public override void WriteLine(string value)
		{
			inner.WriteLine(value);
			if (value != null && (value.StartsWith("GET /") || value.StartsWith("POST /") || value.StartsWith("PATCH /") || value.StartsWith("PUT /") || value.StartsWith("DELETE /")))
				lock (requests) requests.Add(value.Split('?')[0]);
		}
	}
}
