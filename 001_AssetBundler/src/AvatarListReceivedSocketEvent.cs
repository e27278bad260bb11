/*
 * Socket event with no payload beyond the sender id.
 */
using SocketIO;

public class AvatarListReceivedSocketEvent : SocketEvent
{
	public AvatarListReceivedSocketEvent(int senderId) : base(senderId)
	{
	}
}
