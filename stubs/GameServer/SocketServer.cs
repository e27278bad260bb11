// Stand-in for the game's socket server (Sails over Socket.IO 1, Engine.IO 3, on a WebSocket): answers the rooms' requests plainly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	/// <summary>
	/// Takes WebSocket connections on its port (the HTTP listener of the server stand-in cannot, under Mono), opens the
	/// Engine.IO session and the "/" namespace, answers pings, and acknowledges each Sails request ("42n["put",{method,
	/// url, data}]") with status 200. It keeps the rooms, as a Sails room does: a room created (POST /socket/rooms) holds its
	/// creator as its host; a room joined (PUT /socket/rooms/{id}) holds the user after its host (a room it does not hold has
	/// a host who is not connected here, id 0) and its members hear the join; what a member locks, broadcasts or leaves with
	/// (POST /socket/rooms/{id}/lock, /broadcast, /leave) the others hear, what it emits all hear, as "room" events
	/// ({verb: "messaged", id, data}). Any other request's body is what it sent. It holds no rules. Prints each request.
	/// </summary>
	public class SocketServer
	{
		readonly TcpListener listener;
		// Each room's members, its host first: their connections and user ids.
		readonly Dictionary<int, List<KeyValuePair<Stream, int>>> rooms = new Dictionary<int, List<KeyValuePair<Stream, int>>>();
		int lastRoom = 100;

		public SocketServer(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
		}

		public void Start()
		{
			listener.Start();
			Task.Run(Accept);
		}

		public void Stop()
		{
			listener.Stop();
		}

		async Task Accept()
		{
			while (true) {
				TcpClient client;
				try {
					client = await listener.AcceptTcpClientAsync().ConfigureAwait(false);
				} catch (Exception) {
					return;
				}
				var session = Task.Run(() => Serve(client));
			}
		}

		void Serve(TcpClient client)
		{
			using (client)
			using (var stream = client.GetStream()) {
				try {
					var request = ReadHeaders(stream);
					var key = request.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith("Sec-WebSocket-Key:", StringComparison.OrdinalIgnoreCase));
					if (key == null) {
						Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 400 Bad Request\r\nContent-Length: 0\r\n\r\n"));
						return;
					}
					var accept = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(key.Substring(key.IndexOf(':') + 1).Trim() + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
					Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n"));
					Console.WriteLine("SOCKET " + request.Split('\n')[0].Trim());
					Send(stream, "0{\"sid\":\"" + Guid.NewGuid().ToString("N") + "\",\"upgrades\":[],\"pingInterval\":25000,\"pingTimeout\":60000}");
					Send(stream, "40");
					string text;
					while ((text = Receive(stream)) != null) {
						if (text == "2") {
							Send(stream, "3");
						} else if (text.StartsWith("42")) {
							Answer(stream, text.Substring(2));
						}
					}
				} catch (IOException) {
				} catch (ObjectDisposedException) {
				}
				lock (rooms)
					foreach (var room in rooms.Values)
						room.RemoveAll(m => m.Key == stream);
			}
		}

		// "n["verb",{"method":…,"url":…,"data":…}]" acknowledged as "43n[{"statusCode":200,"body":…,"headers":{}}]".
		void Answer(Stream stream, string packet)
		{
			var bracket = packet.IndexOf('[');
			var ack = packet.Substring(0, bracket);
			var request = (JObject)JArray.Parse(packet.Substring(bracket))[1];
			var url = (string)request["url"];
			var method = (string)request["method"];
			Console.WriteLine("SOCKET " + method.ToUpperInvariant() + " " + url);
			var body = request["data"] ?? new JObject();
			var path = url.Split('/');
			var user = (int?)(body["userId"] ?? body["senderId"]) ?? 0;
			lock (rooms) {
				List<KeyValuePair<Stream, int>> members;
				if (method == "post" && path.Length == 3) {
					rooms[++lastRoom] = new List<KeyValuePair<Stream, int>> { new KeyValuePair<Stream, int>(stream, user) };
					body = new JObject { { "id", lastRoom }, { "userIds", new JArray(user) } };
				} else if (method == "put" && path.Length == 4) {
					var id = int.Parse(path[3]);
					if (!rooms.TryGetValue(id, out members))
						rooms[id] = members = new List<KeyValuePair<Stream, int>> { new KeyValuePair<Stream, int>(null, 0) };
					members.Add(new KeyValuePair<Stream, int>(stream, user));
					body = body.DeepClone();
					body["id"] = id;
					body["userIds"] = new JArray(members.Select(m => m.Value));
					Tell(members, stream, id, body);
				} else if (path.Length == 5 && rooms.TryGetValue(int.Parse(path[3]), out members)) {
					if (path[4] == "leave")
						members.RemoveAll(m => m.Key == stream);
					if (path[4] == "lock" || path[4] == "broadcast" || path[4] == "leave")
						Tell(members, stream, int.Parse(path[3]), body);
					if (path[4] == "emit")
						Tell(members, null, int.Parse(path[3]), body);
				}
			}
			if (ack.Length > 0) {
				Send(stream, "43" + ack + new JArray(new JObject { { "statusCode", 200 }, { "body", body }, { "headers", new JObject() } }).ToString(Newtonsoft.Json.Formatting.None));
			}
		}

		// A room event for its members but one (the one whose request it is).
		static void Tell(List<KeyValuePair<Stream, int>> members, Stream but, int room, JToken data)
		{
			var message = "42" + new JArray("room", new JObject { { "verb", "messaged" }, { "id", room }, { "data", data } }).ToString(Newtonsoft.Json.Formatting.None);
			foreach (var member in members.Where(m => m.Key != null && m.Key != but)) {
				try {
					Send(member.Key, message);
				} catch (IOException) {
				} catch (ObjectDisposedException) {
				}
			}
		}

		static string ReadHeaders(Stream stream)
		{
			var bytes = new MemoryStream();
			while (!Encoding.ASCII.GetString(bytes.ToArray()).EndsWith("\r\n\r\n")) {
				var b = stream.ReadByte();
				if (b < 0) throw new IOException("closed");
				bytes.WriteByte((byte)b);
			}
			return Encoding.ASCII.GetString(bytes.ToArray());
		}

		// A client's frame (masked); null once it closes. Only text frames carry what is read here.
		static string Receive(Stream stream)
		{
			while (true) {
				var head = ReadExactly(stream, 2);
				var opcode = head[0] & 0x0F;
				long length = head[1] & 0x7F;
				if (length == 126) {
					var extended = ReadExactly(stream, 2);
					length = (extended[0] << 8) | extended[1];
				}
				var mask = (head[1] & 0x80) != 0 ? ReadExactly(stream, 4) : null;
				var payload = ReadExactly(stream, (int)length);
				for (var i = 0; mask != null && i < payload.Length; i++) payload[i] ^= mask[i % 4];
				if (opcode == 8) return null;
				if (opcode == 1) return Encoding.UTF8.GetString(payload);
			}
		}

		static byte[] ReadExactly(Stream stream, int count)
		{
			var buffer = new byte[count];
			for (var read = 0; read < count; ) {
				var n = stream.Read(buffer, read, count - read);
				if (n <= 0) throw new IOException("closed");
				read += n;
			}
			return buffer;
		}

		static void Send(Stream stream, string text)
		{
			var payload = Encoding.UTF8.GetBytes(text);
			var frame = new MemoryStream();
			frame.WriteByte(0x81);
			if (payload.Length < 126) {
				frame.WriteByte((byte)payload.Length);
			} else {
				frame.WriteByte(126);
				frame.WriteByte((byte)(payload.Length >> 8));
				frame.WriteByte((byte)payload.Length);
			}
			frame.Write(payload, 0, payload.Length);
			Write(stream, frame.ToArray());
		}

		static void Write(Stream stream, byte[] bytes)
		{
			lock (stream) stream.Write(bytes, 0, bytes.Length);
		}
	}
}
