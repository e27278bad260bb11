/*
 * Remembers a matched neighbour's user id and, when the button handler runs, passes it to
 * onGotoOther if a handler is set; until Initialize runs, the id is 0.
 */
using UnityEngine;
using UniRx;
using System;

public class FriendOtherItem : MonoBehaviour
{
    [SerializeField] private UIButton gotoOtherButton;
    public Action<int> onGotoOther; // 他のUserへGoto

    int userId;

    public FriendOtherItem()
    {
    }

    public void Initialize(NeighborMatchingModel matching)
    {
        userId = matching.UserId;
    }

    // 他のUserへGoto
    public void OnGotoOtherButton()
    {
        if (onGotoOther != null)
        {
            onGotoOther(userId);
        }
    }
}
