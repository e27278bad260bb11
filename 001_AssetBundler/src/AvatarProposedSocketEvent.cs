/*
 * Socket event with no payload beyond the sender id.
 */
using SocketIO;

public class AvatarProposedSocketEvent : SocketEvent
{
	public AvatarProposedSocketEvent(int senderId) : base(senderId)
	{
	}
}
