/*
 * Looks up a player by the code typed into the input field and, depending on the result, shows a
 * not-found notice, an already-friend notice, or a yes/no confirmation that raises the
 * friend-request callback. The owner supplies that callback and the current friend list through
 * write-only properties. The search button is disabled while a lookup runs and is re-enabled when
 * the result handler finishes any of its three branches.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class FriendSearchItem : MonoBehaviour
{
    [SerializeField] private UIInput userIdInput;
    [SerializeField] private UIButton searchButton;

    private System.Action<FriendUserModel, FriendCategory> onFriendRequestListener;
    private List<FriendModel> friendList = new List<FriendModel>();

    public System.Action<FriendUserModel, FriendCategory> OnFriendRequestListener
    {
        set
        {
            onFriendRequestListener = value;
        }
    }

    public List<FriendModel> FriendList
    {
        set
        {
            friendList = value;
        }
    }

    public FriendSearchItem()
    {
    }

    public void OnSearchButtonClicked()
    {
        if (userIdInput.value == string.Empty)
        {
            return;
        }

        // Searching for the player's own code stops here with a notice, so no request can target
        // oneself.
        if (userIdInput.value == IngameController.Instance.User.UserCode)
        {
            ConfirmWindow.Generate(Localization.Format("FriendList.InputOwnId"), Localization.Format("FriendList.Ok"));
            return;
        }

        searchButton.isEnabled = false;
        // AddTo(this) ties the pending search to this component's lifetime.
        FriendModel.Search(userIdInput.value).Done(showSearchResultWindow).AddTo(this);
    }

    void showSearchResultWindow(FriendUserModel friendUser)
    {
        // A null result means no user matched; otherwise the friend list, compared by user Id,
        // decides between the notice and the confirmation.
        if (friendUser == null)
        {
            ConfirmWindow.Generate(Localization.Format("FriendList.UserNotFound"), Localization.Format("FriendList.Ok"));
        }
        else if (friendList.Exists(f => f.User.Id == friendUser.Id))
        {
            FriendRequestConfirmWindow.Generate(Localization.Format("FriendList.AlreadyFriend"), friendUser, Localization.Format("FriendList.Ok"));
        }
        else
        {
            var confirmWindow = FriendRequestConfirmWindow.GenerateYesNo(Localization.Format("FriendList.ConfirmSentRealFriend"), friendUser);
            // The request is sent only when the player confirms, and always as a real
            // category.
            confirmWindow.onOK = (d) =>
            {
                if (onFriendRequestListener != null)
                {
                    onFriendRequestListener(friendUser, FriendCategory.real);
                }
            };
        }

        searchButton.isEnabled = true;
    }
}
