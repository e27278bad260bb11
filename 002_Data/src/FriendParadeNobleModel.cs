/*
 * Wraps a friend parade noble record, exposing only its identifier.
 */
using Data;
using Model;

public class FriendParadeNobleModel : IIdentifiedModel
{
	FriendParadeNoble data;

	public FriendParadeNobleModel (FriendParadeNoble data)
	{
		this.data = data;
	}

	public int Id { get { return data.id; } }
}
