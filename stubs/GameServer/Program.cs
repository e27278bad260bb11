// Stand-in for the game's server: answers the paths the client calls from JSON data files, holds no game rules.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using MessagePack;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	/// <summary>
	/// Serves `data/&lt;path&gt;.json` for a request to `/&lt;path&gt;` (or `data/&lt;path&gt;.&lt;METHOD&gt;.json` where
	/// that exists); a path ending in `.mpac` gets the same JSON packed as MessagePack. `&lt;path&gt;.headers.json`
	/// adds response headers; `&lt;path&gt;.status.json` (a number) sets the status. The JSON objects in a folder
	/// `&lt;path&gt;.d` are joined into the answer, after `&lt;path&gt;.json` where both stand (lists under the same key put end to end), so that each part of
	/// the game can bring its own rows of one answer (the master data, say). A time in the JSON may be written
	/// relative to the server's clock: "{now}", "{now-32d}", "{now+1h30m}" (units d, h, m, s). Other files
	/// under data are served as they are; a path with no file of its own gets the `_default` file of the
	/// nearest folder above it (the asset host's bundles, all blank placeholders). Sign-in answers 401 with a
	/// nonce first, as the real server's challenge does, and a request that carries another token than the
	/// one sign-in hands out gets 401, as an expired session does. Its socket server (SocketServer) takes the port after its own.
	/// </summary>
	public class Server
	{
		readonly HttpListener listener = new HttpListener();
		readonly SocketServer sockets;
		readonly string dataPath;

		/// <summary>Each request as it comes ("POST /api/tutorials/create_avatars?…"), with its body (the form fields).</summary>
		public event Action<string, string> Received;

		public Server(string prefix, string dataPath)
		{
			this.dataPath = dataPath;
			listener.Prefixes.Add(prefix);
			sockets = new SocketServer(new Uri(prefix).Port + 1);
		}

		public void Start()
		{
			listener.Start();
			listener.BeginGetContext(OnContext, null);
			sockets.Start();
		}

		public void Stop()
		{
			listener.Close();
			sockets.Stop();
		}

		void OnContext(IAsyncResult ar)
		{
			HttpListenerContext context;
			try {
				context = listener.EndGetContext(ar);
			} catch (ObjectDisposedException) {
				return;
			} catch (HttpListenerException) {
				return;
			}
			listener.BeginGetContext(OnContext, null);
			try {
				Answer(context);
			} catch (Exception e) {
				Console.WriteLine("error: " + e);
				context.Response.StatusCode = 500;
			}
			context.Response.Close();
		}

		void Answer(HttpListenerContext context)
		{
			var request = context.Request;
			var response = context.Response;
			var path = Uri.UnescapeDataString(request.Url.AbsolutePath).Trim('/');
			Console.WriteLine(request.HttpMethod + " /" + path + request.Url.Query);
			var received = Received;
			if (received != null) {
				using (var form = new StreamReader(request.InputStream, Encoding.UTF8)) {
					received(request.HttpMethod + " /" + path + request.Url.Query, form.ReadToEnd());
				}
			}

			if (path == "authenticator/sign_in" && request.Headers["Authorization"] == null) {
				response.StatusCode = 401;
				response.AddHeader("WWW-Authenticate", "Digest realm=\"game\", nonce=\"" + Guid.NewGuid().ToString("N") + "\"");
				return;
			}
			var token = request.Headers["Authorization"];
			if (token != null && token.StartsWith("Token ") && !token.Contains("\"" + Token() + "\"")) {
				response.StatusCode = 401;
				return;
			}

			var packed = path.EndsWith(".mpac");
			var name = packed ? path.Substring(0, path.Length - ".mpac".Length) : path;
			if (name.EndsWith(".json")) name = name.Substring(0, name.Length - ".json".Length);
			var file = Find(name + "." + request.HttpMethod.ToUpperInvariant() + ".json") ?? Find(name + ".json");
			var parts = Path.Combine(dataPath, name + ".d");
			byte[] body;
			if (file != null || Directory.Exists(parts)) {
				var json = Times(Directory.Exists(parts) ? Join(file, parts) : File.ReadAllText(file));
				if (packed) {
					body = MessagePackSerializer.ConvertFromJson(json);
					response.ContentType = "application/msgpack";
				} else {
					body = Encoding.UTF8.GetBytes(json);
					response.ContentType = "application/json; charset=utf-8";
				}
			} else if ((file = Find(path) ?? Default(path)) != null) {
				body = File.ReadAllBytes(file);
				response.ContentType = "application/octet-stream";
			} else {
				Console.WriteLine("  no data for /" + path);
				response.StatusCode = 404;
				return;
			}
			var headers = Find(name + ".headers.json");
			if (headers != null) {
				foreach (var header in JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(headers))) {
					response.AddHeader(header.Key, header.Value);
				}
			}
			var status = Find(name + ".status.json");
			if (status != null) {
				response.StatusCode = int.Parse(File.ReadAllText(status).Trim());
			}
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
		}

		static string Join(string file, string folder)
		{
			var joined = new JObject();
			var files = Directory.GetFiles(folder, "*.json").OrderBy(f => f, StringComparer.Ordinal);
			foreach (var part in file == null ? files : new[] { file }.Concat(files)) {
				foreach (var property in JObject.Parse(File.ReadAllText(part)).Properties()) {
					var rows = joined[property.Name] as JArray;
					if (rows != null && property.Value is JArray) {
						foreach (var row in (JArray)property.Value) rows.Add(row);
					} else {
						joined[property.Name] = property.Value;
					}
				}
			}
			return joined.ToString(Formatting.None);
		}

		/// <summary>The `_default` file of the nearest folder above a path that has no file of its own.</summary>
		string Default(string path)
		{
			for (var folder = Path.GetDirectoryName(path); !string.IsNullOrEmpty(folder); folder = Path.GetDirectoryName(folder)) {
				var file = Find(folder + "/_default");
				if (file != null) return file;
			}
			return null;
		}

		/// <summary>The token that sign-in hands out.</summary>
		string Token()
		{
			var signIn = Find("authenticator/sign_in.json");
			return signIn == null ? null : (string)JObject.Parse(File.ReadAllText(signIn))["access_token"];
		}

		static readonly Regex TimePattern = new Regex(@"""\{now((?:[+-]\d+[dhms])*)\}""");
		static readonly Regex ShiftPattern = new Regex(@"([+-]\d+)([dhms])");

		/// <summary>Writes out each time given relative to now, as "yyyy-MM-dd HH:mm:ss zzz".</summary>
		static string Times(string json)
		{
			var now = DateTimeOffset.Now;
			return TimePattern.Replace(json, m => {
				var time = now;
				foreach (Match shift in ShiftPattern.Matches(m.Groups[1].Value)) {
					var n = int.Parse(shift.Groups[1].Value);
					switch (shift.Groups[2].Value) {
						case "d": time = time.AddDays(n); break;
						case "h": time = time.AddHours(n); break;
						case "m": time = time.AddMinutes(n); break;
						default: time = time.AddSeconds(n); break;
					}
				}
				return "\"" + time.ToString("yyyy-MM-dd HH:mm:ss zzz", CultureInfo.InvariantCulture) + "\"";
			});
		}

		string Find(string relative)
		{
			var full = Path.Combine(dataPath, relative.Replace('/', Path.DirectorySeparatorChar));
			return File.Exists(full) ? full : null;
		}
	}

	static class Program
	{
		/// <summary>Usage: GameServer [port] [data folder]. Defaults: 3000, the data folder beside the program.</summary>
		static void Main(string[] args)
		{
			var port = args.Length > 0 ? int.Parse(args[0]) : 3000;
			var data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
			var server = new Server("http://localhost:" + port + "/", data);
			server.Start();
			Console.WriteLine("game-server stand-in on http://localhost:" + port + "/, data from " + data);
			new System.Threading.ManualResetEvent(false).WaitOne();
		}
	}
}
