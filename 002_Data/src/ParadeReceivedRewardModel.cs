/*
 * Claims a parade event reward and returns a model that holds the claimed reward id.
 */
using System.Linq;
using UniRx;
using UniPromise;
using Data;

public class ParadeReceivedRewardModel
{
	Data.ParadeReceivedReward data;
	public ParadeReceivedRewardModel(Data.ParadeReceivedReward data)
	{
		this.data = data;
	}

	public int ReceivedRewardId { get { return data.evtParadeRewardId; } }

	public static Promise<ParadeReceivedRewardModel> Receive(EvtParadeReward evt)
	{
		// The response body is discarded. The model is built locally from evt.id once the call
		// resolves.
		return Api.ParadeReceivedRewardApi.Receive(evt.id).Select(_ => {
			var data = new Data.ParadeReceivedReward();
			data.evtParadeRewardId = evt.id;
			return new ParadeReceivedRewardModel(data);
		});
	}
}
