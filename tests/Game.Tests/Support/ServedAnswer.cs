using System;
using System.IO;

/// <summary>
/// An answer of the server stand-in for one test (a file under its data, "api/announcements.GET.json" before
/// "api/announcements.json"), as the real server holds another state: gone again when disposed.
/// </summary>
internal sealed class ServedAnswer : IDisposable
{
	readonly string file;

	public ServedAnswer(string path, string json)
	{
		file = Path.Combine(GameHarness.ServerData, path.Replace('/', Path.DirectorySeparatorChar));
		File.WriteAllText(file, json);
	}

	public void Dispose()
	{
		File.Delete(file);
	}
}
