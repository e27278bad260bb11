// Stands in for BestHTTP's Socket.IO Socket: event handlers of the "/" namespace, and emits with acknowledgement.
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.SocketIO.Events;

namespace BestHTTP.SocketIO
{
	public sealed class Socket
	{
		readonly SocketManager manager;
		readonly List<KeyValuePair<string, Handler>> handlers = new List<KeyValuePair<string, Handler>>();
		readonly Dictionary<int, SocketIOAckCallback> acks = new Dictionary<int, SocketIOAckCallback>();
		int nextAckId;

		internal Socket(SocketManager manager)
		{
			this.manager = manager;
		}

		public bool IsOpen { get; internal set; }

		// On: handlers get the payload decoded by the manager's Encoder, without the event name.
		public bool AutoDecodePayload { get; set; } = true;

		public void On(string eventName, SocketIOCallback callback)
		{
			handlers.Add(new KeyValuePair<string, Handler>(eventName, new Handler(callback, false)));
		}

		public void Once(string eventName, SocketIOCallback callback)
		{
			handlers.Add(new KeyValuePair<string, Handler>(eventName, new Handler(callback, true)));
		}

		public void Off(string eventName)
		{
			handlers.RemoveAll(h => h.Key == eventName);
		}

		public void Off(string eventName, SocketIOCallback callback)
		{
			handlers.RemoveAll(h => h.Key == eventName && h.Value.Callback == callback);
		}

		/// <summary>
		/// Reserved event names such as "connect" or "disconnect" are sent here like any other
		/// name, whereas BestHTTP's Socket throws an ArgumentException for them.
		/// </summary>
		public Socket Emit(string eventName, SocketIOAckCallback callback, params object[] args)
		{
			var list = new List<object> { eventName };
			list.AddRange(args);
			int id = -1;
			if (callback != null)
			{
				id = nextAckId++;
				acks[id] = callback;
			}
			manager.SendMessage("2" + (id >= 0 ? id.ToString() : "") + manager.Encoder.Encode(list));
			return this;
		}

		// Runs on the frame loop.
		internal void OnEvent(string eventName, Packet packet, params object[] args)
		{
			if (packet != null && AutoDecodePayload && args.Length == 0 && packet.Payload != null)
			{
				var decoded = manager.Encoder.Decode(packet.Payload);
				if (decoded != null)
				{
					args = decoded.Skip(1).ToArray();
				}
			}
			foreach (var h in handlers.Where(h => h.Key == eventName).ToList())
			{
				if (h.Value.Once)
				{
					handlers.Remove(h);
				}
				h.Value.Callback(this, packet, args);
			}
		}

		internal void OnAck(Packet packet)
		{
			SocketIOAckCallback callback;
			if (acks.TryGetValue(packet.Id, out callback))
			{
				acks.Remove(packet.Id);
				callback(this, packet);
			}
		}

		internal void ClearAcks()
		{
			acks.Clear();
		}

		sealed class Handler
		{
			public readonly SocketIOCallback Callback;
			public readonly bool Once;

			public Handler(SocketIOCallback callback, bool once)
			{
				Callback = callback;
				Once = once;
			}
		}
	}
}
