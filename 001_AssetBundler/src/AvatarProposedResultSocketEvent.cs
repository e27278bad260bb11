/*
 * Socket event carrying a location matching proposal; Json.NET uses the private parameterless
 * constructor, while code passes a sender id.
 */
using Newtonsoft.Json;
using SocketIO;
using Data;

public class AvatarProposedResultSocketEvent : SocketEvent
{
	public LocationMatchingProposal proposal;

	[JsonConstructor]
	private AvatarProposedResultSocketEvent()
	{
	}

	public AvatarProposedResultSocketEvent(int senderId, LocationMatchingProposal proposal) : base(senderId)
	{
		this.proposal = proposal;
	}
}
