/*
 * Socket event carrying the sender id and a non-nullable avatar id.
 */
using SocketIO;

public class AvatarSelectedSocketEvent : SocketEvent
{
	public int avatarId;

	public AvatarSelectedSocketEvent(int senderId, int avatarId) : base(senderId)
	{
		this.avatarId = avatarId;
	}
}
