// Stands in for BestHTTP's Socket.IO SocketManager: one Engine.IO 3 connection over a WebSocket; events reach the sockets on the frame loop.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.SocketIO.JsonEncoders;
using Newtonsoft.Json.Linq;

namespace BestHTTP.SocketIO
{
	public sealed class SocketManager
	{
		public enum States
		{
			Initial,
			Closed,
			Opening,
			Open,
		}

		readonly Uri uri;
		readonly SocketOptions options;
		readonly BlockingCollection<string> outgoing = new BlockingCollection<string>();
		ClientWebSocket webSocket;
		CancellationTokenSource cancellation;
		// Counts connections, so the callbacks of a closed one are dropped.
		int connection;

		public SocketManager(Uri uri, SocketOptions options)
		{
			this.uri = uri;
			this.options = options;
			Socket = new Socket(this);
			State = States.Initial;
			if (options.AutoConnect)
			{
				Open();
			}
		}

		public Socket Socket { get; private set; }

		public IJsonEncoder Encoder { get; set; } = new DefaultJsonEncoder();

		public States State { get; private set; }

		public void Open()
		{
			if (State == States.Opening || State == States.Open)
			{
				return;
			}
			HTTPManager.CheckDelegator();
			State = States.Opening;
			var id = ++connection;
			var cts = cancellation = new CancellationTokenSource();
			var ws = webSocket = new ClientWebSocket();
			Task.Run(() => Run(id, ws, cts.Token));
		}

		public void Close()
		{
			var wasOpen = Socket.IsOpen;
			connection++;
			State = States.Closed;
			Socket.IsOpen = false;
			Socket.ClearAcks();
			var ws = webSocket;
			var cts = cancellation;
			if (ws != null && ws.State == WebSocketState.Open)
			{
				// Leaves the namespace, then closes the connection.
				Task.Run(async () =>
				{
					try
					{
						await Send(ws, "41", CancellationToken.None).ConfigureAwait(false);
						await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).ConfigureAwait(false);
					}
					catch (Exception)
					{
					}
					cts.Cancel();
				});
			}
			else if (cts != null)
			{
				cts.Cancel();
			}
			if (wasOpen)
			{
				Socket.OnEvent("disconnect", new Packet("disconnect", -1, null));
			}
		}

		// A Socket.IO packet of the "/" namespace, sent as an Engine.IO message.
		internal void SendMessage(string socketIOPacket)
		{
			var ws = webSocket;
			if (ws == null || !Socket.IsOpen)
			{
				return;
			}
			var token = cancellation.Token;
			Task.Run(() => Send(ws, "4" + socketIOPacket, token));
		}

		static readonly SemaphoreSlim sendLock = new SemaphoreSlim(1);

		static async Task Send(ClientWebSocket ws, string text, CancellationToken token)
		{
			var bytes = Encoding.UTF8.GetBytes(text);
			await sendLock.WaitAsync(token).ConfigureAwait(false);
			try
			{
				await ws.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, token).ConfigureAwait(false);
			}
			finally
			{
				sendLock.Release();
			}
		}

		Uri WebSocketUri()
		{
			var builder = new UriBuilder(HTTPManager.Route(uri));
			builder.Scheme = uri.Scheme == "https" ? "wss" : "ws";
			var query = new StringBuilder("EIO=3&transport=websocket");
			if (options.AdditionalQueryParams != null)
			{
				foreach (var kv in options.AdditionalQueryParams)
				{
					query.Append('&').Append(Uri.EscapeDataString(kv.Key)).Append('=').Append(Uri.EscapeDataString(kv.Value ?? ""));
				}
			}
			builder.Query = query.ToString();
			return builder.Uri;
		}

		async Task Run(int id, ClientWebSocket ws, CancellationToken token)
		{
			try
			{
				using (var connectTimeout = CancellationTokenSource.CreateLinkedTokenSource(token))
				{
					connectTimeout.CancelAfter(options.Timeout);
					try
					{
						await ws.ConnectAsync(WebSocketUri(), connectTimeout.Token).ConfigureAwait(false);
					}
					catch (Exception) when (connectTimeout.IsCancellationRequested && !token.IsCancellationRequested)
					{
						Post(id, () => Fail("connect_timeout", null));
						return;
					}
				}
				while (!token.IsCancellationRequested)
				{
					var text = await Receive(ws, token).ConfigureAwait(false);
					if (text == null)
					{
						break;
					}
					if (text.Length == 0)
					{
						continue;
					}
					switch (text[0])
					{
						case '0':
							var handshake = JObject.Parse(text.Substring(1));
							// Only pingInterval is read and pongs are never checked, whereas
							// BestHTTP's SocketManager also uses pingTimeout and treats a missing
							// pong as a lost connection.
							var pinging = Ping(ws, (int?)handshake["pingInterval"] ?? 25000, token);
							break;
						case '1':
							ws.Abort();
							break;
						case '4':
							OnSocketIOPacket(id, text.Substring(1));
							break;
					}
				}
				Post(id, Lost);
			}
			catch (Exception e)
			{
				if (!token.IsCancellationRequested)
				{
					HTTPManager.Log(BestHTTP.Logger.Loglevels.Error, "SocketManager", uri + ": " + e.Message);
					Post(id, () => Fail("error", e.Message));
				}
			}
		}

		static async Task Ping(ClientWebSocket ws, int interval, CancellationToken token)
		{
			while (!token.IsCancellationRequested && ws.State == WebSocketState.Open)
			{
				await Task.Delay(interval, token).ConfigureAwait(false);
				await Send(ws, "2", token).ConfigureAwait(false);
			}
		}

		static async Task<string> Receive(ClientWebSocket ws, CancellationToken token)
		{
			var buffer = new byte[8192];
			using (var ms = new MemoryStream())
			{
				WebSocketReceiveResult result;
				do
				{
					result = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), token).ConfigureAwait(false);
					if (result.MessageType == WebSocketMessageType.Close)
					{
						return null;
					}
					ms.Write(buffer, 0, result.Count);
				}
				while (!result.EndOfMessage);
				return result.MessageType == WebSocketMessageType.Text ? Encoding.UTF8.GetString(ms.ToArray()) : "";
			}
		}

		// Socket.IO packet: type digit, optional "/nsp," (only "/" is used), optional ack id, JSON.
		void OnSocketIOPacket(int id, string text)
		{
			if (text.Length == 0)
			{
				return;
			}
			var type = text[0];
			int pos = 1;
			if (pos < text.Length && text[pos] == '/')
			{
				var comma = text.IndexOf(',', pos);
				pos = comma < 0 ? text.Length : comma + 1;
			}
			int start = pos;
			while (pos < text.Length && char.IsDigit(text[pos]))
			{
				pos++;
			}
			int ackId = pos > start ? int.Parse(text.Substring(start, pos - start)) : -1;
			var payload = text.Substring(pos);
			// Binary events and acks (types 5 and 6) are left unhandled, and Receive turns binary
			// frames into empty text, whereas BestHTTP's SocketManager joins such attachments to
			// their packet.
			switch (type)
			{
				case '0':
					Post(id, () =>
					{
						State = States.Open;
						Socket.IsOpen = true;
						Socket.OnEvent("connect", new Packet("connect", -1, null));
					});
					break;
				case '1':
					Post(id, Lost);
					break;
				case '2':
					var eventName = (string)JArray.Parse(payload).First;
					Post(id, () => Socket.OnEvent(eventName, new Packet(eventName, ackId, payload)));
					break;
				case '3':
					Post(id, () => Socket.OnAck(new Packet(null, ackId, payload)));
					break;
				case '4':
					Post(id, () => Fail("error", payload));
					break;
			}
		}

		void Post(int id, Action action)
		{
			HTTPManager.EnqueueCallback(() =>
			{
				if (id == connection)
				{
					action();
				}
			});
		}

		void Lost()
		{
			if (State == States.Closed)
			{
				return;
			}
			var wasOpen = Socket.IsOpen;
			State = States.Closed;
			Socket.IsOpen = false;
			Socket.ClearAcks();
			cancellation.Cancel();
			if (wasOpen)
			{
				Socket.OnEvent("disconnect", new Packet("disconnect", -1, null));
			}
			else
			{
				Socket.OnEvent("error", new Packet("error", -1, null), new Error("Connection closed before the socket connected"));
			}
		}

		void Fail(string eventName, string message)
		{
			State = States.Closed;
			Socket.IsOpen = false;
			cancellation.Cancel();
			if (message == null)
			{
				Socket.OnEvent(eventName, new Packet(eventName, -1, null));
			}
			else
			{
				Socket.OnEvent(eventName, new Packet(eventName, -1, null), new Error(message));
			}
		}

		// Used until a caller sets its own Encoder.
		sealed class DefaultJsonEncoder : IJsonEncoder
		{
			public System.Collections.Generic.List<object> Decode(string json)
			{
				return JArray.Parse(json).Select(t => (object)t).ToList();
			}

			public string Encode(System.Collections.Generic.List<object> obj)
			{
				return Newtonsoft.Json.JsonConvert.SerializeObject(obj);
			}
		}
	}
}
