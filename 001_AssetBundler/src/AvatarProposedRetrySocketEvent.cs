/*
 * Socket event carrying the sender id and a boolean result.
 */
using SocketIO;

public class AvatarProposedRetrySocketEvent : SocketEvent
{
	public bool result;

	public AvatarProposedRetrySocketEvent(int senderId, bool result) : base(senderId)
	{
		this.result = result;
	}
}
