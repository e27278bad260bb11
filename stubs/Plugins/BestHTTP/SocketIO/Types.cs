// Stands in for BestHTTP's Socket.IO small types: callbacks, JSON encoder, transports, options, packets and errors.
using System;
using System.Collections.Generic;
using PlatformSupport.Collections.ObjectModel;

namespace BestHTTP.SocketIO.Events
{
	// args hold the decoded payload only when the socket's AutoDecodePayload is on.
	public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);

	public delegate void SocketIOAckCallback(Socket socket, Packet packet, params object[] args);
}

namespace BestHTTP.SocketIO.JsonEncoders
{
	public interface IJsonEncoder
	{
		List<object> Decode(string json);

		string Encode(List<object> obj);
	}
}

namespace BestHTTP.SocketIO.Transports
{
	public enum TransportTypes
	{
		Polling,
		WebSocket,
	}
}

namespace BestHTTP.SocketIO
{
	using BestHTTP.SocketIO.Transports;

	public sealed class SocketOptions
	{
		public bool AutoConnect { get; set; } = true;

		// Only off is rebuilt: a dropped connection stays closed.
		public bool Reconnection { get; set; } = true;

		public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(20);

		public ObservableDictionary<string, string> AdditionalQueryParams { get; set; }

		// Only WebSocket is rebuilt.
		public TransportTypes ConnectWith { get; set; } = TransportTypes.WebSocket;
	}

	public sealed class Packet
	{
		internal Packet(string eventName, int ackId, string payload)
		{
			EventName = eventName;
			Id = ackId;
			Payload = payload;
		}

		internal string EventName { get; private set; }

		internal int Id { get; private set; }

		// The JSON array after the packet's type and ack id, e.g. ["room",{"verb":"x"}].
		public string Payload { get; private set; }
	}

	public sealed class Error
	{
		public Error(string message)
		{
			Message = message;
		}

		public string Message { get; private set; }

		public override string ToString()
		{
			return "Socket.IO error: " + Message;
		}
	}
}
