/*
 * Shows one trade-ship avatar at a time from a caller-supplied list. The player can page left or
 * right, wrapping at either end, and pick the avatar on screen. Initialize stores the list and
 * starting index and creates both subjects, so it must run before any button handler or observable
 * property is used. Each page change redraws the panel, status view and dress-code label through
 * UpdateView, then pushes the new container on ChangeIndexObservable. OnSelection pushes the
 * current one on SelectionObservable.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class TradeAvatarDetailWindow : WindowUI
{
    [SerializeField] private TradeAvatarPanel tradeAvatarPanel;
    [SerializeField] private AvatarStatusView avatarStatusView;
    [SerializeField] private UILabel dressCodeLabel;
    [SerializeField] private UILabel buttonTextLabel;
    [SerializeField] private UIButton selectionButton;

    private int index;
    private List<TradeShipAvatarContainerModel> avatarContainers;
    private Subject<TradeShipAvatarContainerModel> selection;
    private Subject<TradeShipAvatarContainerModel> changeIndex;

    /// <summary>
    /// Nothing clamps the index, so the initIndex passed to Initialize must be a valid position in
    /// the list.
    /// </summary>
    private TradeShipAvatarContainerModel CurrentContainer => avatarContainers[index];

    public IObservable<TradeShipAvatarContainerModel> SelectionObservable => selection.AsObservable();

    public IObservable<TradeShipAvatarContainerModel> ChangeIndexObservable => changeIndex.AsObservable();

    public string ButtonText {
        set { buttonTextLabel.text = value; }
    }

    public bool IsEnabledButton {
        set { selectionButton.isEnabled = value; }
    }

    public void Initialize(List<TradeShipAvatarContainerModel> avatarContainers, int initIndex, bool isShowDecideButton = true)
    {
        this.avatarContainers = avatarContainers;
        index = initIndex;
        selection = new Subject<TradeShipAvatarContainerModel>();
        changeIndex = new Subject<TradeShipAvatarContainerModel>();

        selectionButton.gameObject.SetActive(isShowDecideButton);
        UpdateView();
    }

    private void UpdateView()
    {
        // An avatar counts as in service when the user's trade ship already holds a container with
        // the same AvatarId; this flag feeds the panel's sailor icon.
        var isInService = Game.User.TradeShip.AvatarContainers.Exists(ac => ac.AvatarId == CurrentContainer.AvatarId);
        var isCaptain = CurrentContainer.IsCaptain;
        var avatarModel = CurrentContainer.Avatar;

        tradeAvatarPanel.Initialize(avatarModel, isCaptain, isInService);
        avatarStatusView.Initialize(avatarModel, false);
        dressCodeLabel.text = avatarModel.costume.Mst.Rarity.ToString();
    }
    
    public void SetTheme(UITheme theme)
    {
        Theme = theme;
    }

    public void OnSelection()
    {
        selection.OnNext(CurrentContainer);
    }

    public void OnLeftAvatarButton()
    {
        // Stepping left from index 0 wraps to the last entry; with 4 containers the index goes
        // from 0 to 3.
        if (index - 1 < 0)
        {
            index = avatarContainers.Count - 1;
        }
        else
        {
            index--;
        }

        // The view is redrawn before notifying, so listeners receive the container that is now on
        // screen.
        UpdateView();
        changeIndex.OnNext(CurrentContainer);
    }

    public void OnRightAvatarButton()
    {
        // Stepping right past the last entry wraps to 0; with 4 containers the index goes from 3
        // to 0.
        if (index + 1 > avatarContainers.Count - 1)
        {
            index = 0;
        }
        else
        {
            index++;
        }

        UpdateView();
        changeIndex.OnNext(CurrentContainer);
    }
}
