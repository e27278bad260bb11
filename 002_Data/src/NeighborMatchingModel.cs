/*
 * Wraps a neighbor match with the visit points and the recovery time. Search asks the neighbor API
 * for a match for the given user and maps the reply into this model.
 */
using System.Linq;

public class NeighborMatchingModel
{
	Data.NeighborMatching data;

	public NeighborMatchingModel(Data.NeighborMatching data)
	{
		this.data = data;
	}

	public int UserId { get { return data.userId; } }
	public int MaxVisitPoint { get { return data.maxVisitPoint; } }
	public int CurrentVisitPoint { get { return data.currentVisitPoint; } }
	public int RecoverSecond { get { return data.recoverSecond; } }

	public static UniPromise.Promise<NeighborMatchingModel> Search(UserModel currentUser)
	{
		return Api.NeighborApi.Matching(currentUser)
			.Select<NeighborMatchingModel>(d => new NeighborMatchingModel(d));
	}
}
