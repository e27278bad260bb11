/*
 * Socket event carrying the sender id and a nullable avatar id.
 */
using SocketIO;

public class AvatarConfirmedSocketEvent : SocketEvent
{
	public int? avatarId;

	public AvatarConfirmedSocketEvent(int senderId, int? avatarId) : base(senderId)
	{
		this.avatarId = avatarId;
	}
}
