/*
 * On the first Start, creates the friend list view through the UI manager, initializes it and
 * makes it this window's root.
 */
using UnityEngine;

public class FriendListWindow : WindowUI
{
    FriendListView listView;

    public FriendListWindow()
    {
    }

    void Start()
    {
        if (listView == null)
        {
            listView = SingletonBehaviour<UIManager>.Instance.GenerateUI<FriendListView>();
            listView.Initialize();
            SetRootUI(listView);
        }
    }
}
