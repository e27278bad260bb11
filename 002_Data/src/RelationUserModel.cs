/*
 * A FriendUserModel that may also carry a friend request, built to point back to this user.
 */
using UnityEngine;
using Data;
using UniRx;

public class RelationUserModel: FriendUserModel
{
    public RelationUserModel(Data.RelationUser data)
        : base(data)
    {
        // Without a request, FriendRequest stays null and FriendRequested is false.
        if (data.friendRequest != null) {
            FriendRequest = new FriendRequestModel(data.friendRequest, this);
        }
    }

    public FriendRequestModel   FriendRequest { get; private set; }
    public bool                 FriendRequested { get { return FriendRequest != null; } }
 }
