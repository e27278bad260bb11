/*
 * Wraps a Data.UserSubStatus and exposes its flags as properties. Only Praisable can change, and
 * only through PraisableUpdate, which calls SubStatusApi.Update and stores the new value in data
 * inside the promise's Done callback.
 */
using Data;
using UniRx;

public class UserSubStatusModel
{
	private Data.UserSubStatus data;

	public UserSubStatusModel(Data.UserSubStatus data)
	{
		this.data = data;
	}

	public UserSubStatusModel(UserSubStatusModel other)
	{
		this.data = other.data;
	}

	public bool ExistTutor { get { return this.data.existTutor; } }
	public bool ExistChild { get { return this.data.existChild; } }

	public bool Praisable { get { return this.data.praisable; } private set { this.data.praisable = value; } }
	public bool AppearSocialMission { get { return this.data.appearSocialMission; } }

	public UniPromise.Promise<Unit> PraisableUpdate(bool changedPraisable)
	{
		return Api.SubStatusApi.Update(changedPraisable)
			.Done(_ =>
			     {
					this.Praisable = changedPraisable;
			     });
	}
}
