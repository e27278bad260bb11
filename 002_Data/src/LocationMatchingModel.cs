/*
 * Base for the matching models: it holds the user, the socket room and a bag of subscriptions, and
 * it disposes that bag at most once.
 */
using UniRx;

public abstract class LocationMatchingModel : System.IDisposable
{
	protected UserModel user;
	protected SocketEventHandler room;
	protected CompositeDisposable disposables;

	private bool isDisposed;

	public LocationMatchingModel ( UserModel user, SocketEventHandler room )
	{
		this.user = user;
		this.room = room;
		this.disposables = new CompositeDisposable ();
	}

	/// <summary>
	/// Shares the user and room of another model but creates its own bag, so disposing one model
	/// leaves the other's subscriptions alive.
	/// </summary>
	public LocationMatchingModel ( LocationMatchingModel matching )
	{
		this.user = matching.user;
		this.room = matching.room;
		this.disposables = new CompositeDisposable ();
	}

	public bool IsSender { get { return room.IsGuest; } }

    public bool IsReceiver { get { return room.IsHost; } }

    public virtual void Dispose ()
	{
		if ( isDisposed == false ) {
			isDisposed = true;
			disposables.Dispose ();
		}
	}
}
