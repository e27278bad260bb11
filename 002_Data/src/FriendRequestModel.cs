/*
 * Wraps one Data.FriendRequest, exposing its direction and category as flags and its user as a
 * FriendUserModel. Listing and creating are static calls, while accepting and cancelling act on
 * this request; all forward to FriendRequestApi and return its promises.
 */
using System.Security.Policy;
using Data;
using Api;
using UniRx;

public class FriendRequestModel : Model.IIdentifiedModel
{
    protected Data.FriendRequest data;

    public FriendRequestModel(Data.FriendRequest data)
    {
        this.data = data;
        this.User = new FriendUserModel(data.user);
    }
    /// <summary>
    /// Reuses an already built user instead of creating one from data.user, letting
    /// RelationUserModel hand itself in so the request points back to its owner.
    /// </summary>
    public FriendRequestModel(Data.FriendRequest data, RelationUserModel relationUser)
    {
        this.data = data;
        this.User = relationUser;
    }

    public int                  Id { get { return data.id; } }
    public FriendUserModel        User { get; private set; }
    public bool                   IsSent { get { return data.direction == Data.FriendRequest.Direction.sent; } }
    public bool               IsReceived { get { return data.direction == Data.FriendRequest.Direction.received; } }
    /// <summary>
    /// Both the real and the anketo categories count as real; game alone counts as game, so other
    /// categories make both flags false.
    /// </summary>
    public bool                 IsForReal { get { return data.category == FriendCategory.real || data.category == FriendCategory.anketo; } }
    public bool                 IsForGame { get { return data.category == FriendCategory.game; } }


    public static UniPromise.Promise<FriendRequestPagerModel> Sent(int page)
    {
        return FriendRequestApi.Sent(page);
    }
    public static UniPromise.Promise<FriendRequestPagerModel> Received(int page)
    {
        return FriendRequestApi.Received(page);
    }
    /// <summary>
    /// The category is passed to the API as its int value; the three callbacks are handed through
    /// for the created, accepted and already-reported outcomes.
    /// </summary>
    public static UniPromise.Promise<UniRx.Unit> Create(FriendUserModel friendUser, FriendCategory category, System.Action onCreated, System.Action onAccepted, System.Action onAlreadyReported) 
    {
        return FriendRequestApi.Create(friendUser, (int)category, onCreated, onAccepted, onAlreadyReported);
    }
    public UniPromise.Promise<FriendModel> Accept()
    {
        return FriendRequestApi.Accept(this);
    }
    public UniPromise.Promise<UniRx.Unit> Cancel()
    {
        return FriendRequestApi.Cancel(this);
    }
}
