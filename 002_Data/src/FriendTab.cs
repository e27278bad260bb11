/*
 * Switches between three tabs: the friend list, sent requests and received requests. Clicking a
 * tab records it in CurrentFriendTabType and passes it to the onTabChanged callback.
 * ChooseActiveTab marks the choice by disabling the selected tab's button and showing its active
 * sprite, while the other tabs stay clickable with their disabled-look sprite.
 */
using UnityEngine;
using System;

public class FriendTab : MonoBehaviour
{
    [SerializeField] private UIButton listButton;
    [SerializeField] private UISprite listActive;
    [SerializeField] private UISprite listDisable;
    [SerializeField] private UIButton sentButton;
    [SerializeField] private UISprite sentActive;
    [SerializeField] private UISprite sentDisable;
    [SerializeField] private UIButton receivedButton;
    [SerializeField] private UISprite receivedActive;
    [SerializeField] private UISprite receivedDisable;
    private Action<FriendListTabType> onTabChanged;

    public Action<FriendListTabType> OnTabChanged
    {
        set
        {
            onTabChanged = value;
        }
    }

    public FriendListTabType CurrentFriendTabType; //現FriendTabを覚える

    public FriendTab()
    {
    }

    /// <summary>
    /// Starts on the list tab; sent and received are clickable only when SceneContext.IsHome holds,
    /// so outside home the lines below override what ChooseActiveTab just set.
    /// </summary>
    public void Initialize()
    {
        ChooseActiveTab(false, true, true);
        sentButton.isEnabled = SceneContext.IsHome;
        receivedButton.isEnabled = SceneContext.IsHome;
    }

    public void OnListClicked()
    {
        ChooseActiveTab(false, true, true);

        CurrentFriendTabType = FriendListTabType.Friend; //現FriendTabを覚える
        if (onTabChanged != null) { onTabChanged(CurrentFriendTabType); } //現FriendTabを覚える
    }

    public void OnSentClicked()
    {
        ChooseActiveTab(true, false, true);

        CurrentFriendTabType = FriendListTabType.FriendSent; //現FriendTabを覚える
        if (onTabChanged != null) { onTabChanged(CurrentFriendTabType); } //現FriendTabを覚える
    }

    public void OnRecievedClicked()
    {
        ChooseActiveTab(true, true, false);

        CurrentFriendTabType = FriendListTabType.FriendReceived; //現FriendTabを覚える
        if (onTabChanged != null) { onTabChanged(CurrentFriendTabType); } //現FriendTabを覚える
    }

    /// <summary>
    /// Each flag is true for a tab that can still be clicked, so false marks the selected tab; for
    /// example, (true, false, true) selects sent.
    /// </summary>
    void ChooseActiveTab(bool listButtonEnabled, bool sentButtonEnabled, bool receivedButtonEnabled)
    {
        listButton.isEnabled = listButtonEnabled;
        listActive.gameObject.SetActive(!listButtonEnabled);
        listDisable.gameObject.SetActive(listButtonEnabled);

        sentButton.isEnabled = sentButtonEnabled;
        sentActive.gameObject.SetActive(!sentButtonEnabled);
        sentDisable.gameObject.SetActive(sentButtonEnabled);

        receivedButton.isEnabled = receivedButtonEnabled;
        receivedActive.gameObject.SetActive(!receivedButtonEnabled);
        receivedDisable.gameObject.SetActive(receivedButtonEnabled);
    }
}
