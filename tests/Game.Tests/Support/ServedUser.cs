using System;
using System.IO;
using Newtonsoft.Json.Linq;

/// <summary>
/// The user that the server stand-in serves (api/user/modernize), changed for one test as the real server holds
/// another player's state: a part of the answer after the stand-in's own, holding its user with the changes made.
/// Gone again when disposed.
/// </summary>
internal sealed class ServedUser : IDisposable
{
	static string Folder
	{
		get { return Path.Combine(GameHarness.ServerData, "api", "user", "modernize.d"); }
	}

	readonly string part = Path.Combine(Folder, "zz-test.json");

	public ServedUser(Action<JObject> change)
	{
		Change(change);
	}

	/// <summary>Serves the stand-in's user with this change instead of the last one, as the server does once its state moved.</summary>
	public void Change(Action<JObject> change)
	{
		var user = (JObject)JObject.Parse(File.ReadAllText(Path.Combine(Folder, "base.json")))["user"];
		change(user);
		File.WriteAllText(part, new JObject { { "user", user } }.ToString());
	}

	public void Dispose()
	{
		File.Delete(part);
	}
}
