using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

/// <summary>
/// The user's data that the server stand-in serves (api/user/modernize), changed for one test as the real server holds
/// another player's state: its parts joined as the stand-in joins them, changed, and served in their place. The parts
/// are served again when disposed.
/// </summary>
internal sealed class ServedUser : IDisposable
{
	static readonly string Parts = Path.Combine(GameHarness.ServerData, "api", "user", "modernize.d");
	static readonly string Hidden = Parts + ".served";
	static readonly string Answer = Path.Combine(GameHarness.ServerData, "api", "user", "modernize.json");

	public ServedUser(Action<JObject> change)
	{
		Directory.Move(Parts, Hidden);
		try {
			Change(change);
		} catch {
			// A change that fails must not leave the parts hidden from every later test.
			Directory.Move(Hidden, Parts);
			throw;
		}
	}

	/// <summary>Serves the stand-in's data with this change instead of the last one, as the server does once its state moved.</summary>
	public void Change(Action<JObject> change)
	{
		var answer = new JObject();
		foreach (var part in Directory.GetFiles(Hidden, "*.json").OrderBy(f => f, StringComparer.Ordinal))
			foreach (var property in JObject.Parse(File.ReadAllText(part)).Properties())
			{
				var rows = answer[property.Name] as JArray;
				if (rows != null && property.Value is JArray)
					rows.Merge(property.Value);
				else
					answer[property.Name] = property.Value;
			}
		change(answer);
		File.WriteAllText(Answer, answer.ToString());
	}

	public void Dispose()
	{
		File.Delete(Answer);
		Directory.Move(Hidden, Parts);
	}
}
