/*
 * Socket event with an optional message; Json.NET deserializes it through the parameterless
 * constructor.
 */
using Newtonsoft.Json;
using SocketIO;

public class AvatarDisconfirmedSocketEvent : SocketEvent
{
	public string message = null;

	[JsonConstructor]
	public AvatarDisconfirmedSocketEvent()
	{
	}

	public AvatarDisconfirmedSocketEvent(int senderId) : base(senderId)
	{
	}
}
