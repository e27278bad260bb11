/*
 * Lets the user choose a trade ship captain from a working copy of pending avatar containers,
 * shown in a recycling scroll view with the current captain moved to the top and preselected.
 * Avatars that retire are removed from the copy as they are deleted. Deciding first runs the trade
 * event check, then compares the copy with the ship's current containers and sends the edit.
 * Success sets IsDone and goes back; a conflict shows the message and closes the whole navigation
 * window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UniLinq;
using UniRx;

public class TradeShipCaptainSelectView : NavigationUI {
    [SerializeField] Prefab elementPrefab;
    [SerializeField] UIRollScrollView scrollView;
    [SerializeField] UIButton decideButton;
    [SerializeField] int scrollViewDispCount = 8;

    TradeShipAvatarContainerModel selectedCaptain;
    TradeShipAvatarContainerModel originalCaptain;
    List<TradeShipAvatarContainerModel> availableContainers;
    public bool IsDone { get; private set; }

    public void InitializeWithPendingContainers(List<TradeShipAvatarContainerModel> selectedPendingContainers) {
        // Works on a copy, so removing retired avatars leaves the caller's list unchanged.
        availableContainers = new List<TradeShipAvatarContainerModel>(selectedPendingContainers);

        InitializeScrollView();
        RefreshView();

        // リタイアしてて詰んだりし状況が変わるので破棄したりする必要がある
        SingletonBehaviour<AvatarManager>.Instance.OnDeleteObservable.Subscribe(retireAvatar => {
            availableContainers.RemoveAll(c => c.AvatarId == retireAvatar.id);

            // Refreshing resets the selection to the original captain, dropping any choice not yet
            // decided.
            RefreshView();
        }).AddTo(this);
    }

    void RefreshView() {
        availableContainers.MoveToTop(c => c.IsCaptain);
        // Stays null if no container is marked captain.
        originalCaptain = availableContainers.Find(c => c.IsCaptain);
        selectedCaptain = originalCaptain;

        scrollView.Reload(availableContainers.Count);

        UpdateDecideButton();
    }

    void InitializeScrollView() {
        // The view may create more objects than there are items, so the loop stops at the item
        // count.
        var objects = scrollView.Initialize(availableContainers.Count, elementPrefab.gameObject, scrollViewDispCount);
        for (var i = 0; i < objects.Count; ++i) {
            if (i >= availableContainers.Count) break;
            var element = objects[i].GetComponent<TradeShipAvatarSelectElement>();
            InitForItemAtIndex(i, element);
        }

        // Recycled objects are rebound to the item now at their index.
        scrollView.onUpdateItem = (int index, GameObject obj) => {
            var element = obj.GetComponent<TradeShipAvatarSelectElement>();
            InitForItemAtIndex(index, element);
        };
    }

    void InitForItemAtIndex(int index, TradeShipAvatarSelectElement element) {
        var container = availableContainers[index];
        // An element starts selected only if its container is the very object held as selected.
        element.Initialize(container, selectedCaptain == container, true, OnSelect, OnDetailAvatar);
    }

    void UpdateDecideButton() {
        // Enabled only while the selection differs from the original; picking the original captain
        // again disables it.
        decideButton.isEnabled = originalCaptain != selectedCaptain;
    }

    void OnSelect(TradeShipAvatarSelectElement element) {
        SelectAction(element.Container);

        UpdateDecideButton();
    }

    void SelectAction(TradeShipAvatarContainerModel container) {
        selectedCaptain = container;

        foreach (var gameObject in scrollView.Objects) {
            var element = gameObject.GetComponent<TradeShipAvatarSelectElement>();
            // Matches by AvatarId rather than by reference.
            element.Selection = element.Container.AvatarId == selectedCaptain.AvatarId;
        }
    }

    void OnDetailAvatar(TradeShipAvatarSelectElement element) {
        var window = SingletonBehaviour<UIManager>.Instance.PresentUI<TradeAvatarDetailWindow>("TradeAvatarDetailWindow", null);
        // Opens the detail window on the tapped avatar, found by its AvatarId in the working list.
        window.Initialize(availableContainers, availableContainers.FindIndex(c => c.AvatarId == element.Container.AvatarId), true);
        window.ButtonText = Localization.Get("TradeShip.ContainerView.CaptainSelect.Decide");
        window.SelectionObservable.Subscribe(ac => {
            SelectAction(ac);
            UpdateDecideButton();
            // The subscription lives as long as the detail window, and choosing from it closes
            // that window.
            window.Close();
        }).AddTo(window);
    }

    public void OnDecide() {
        SingletonBehaviour<AvatarEventChecker>.Instance.CheckTradeEvent(existsRetire => {
            // The edit is skipped if the event check reports a retirement.
            if (existsRetire) return;
            UpdateContainers();
        });
    }


    void UpdateContainers() {
        var currentContainers = Game.User.TradeShip.AvatarContainers;
        // Containers in the working list but not on the ship; Except uses the model's equality.
        var addContainers = availableContainers.Except(currentContainers).ToList();
        // Containers on the ship that are no longer in the working list.
        var removeContainers = currentContainers.Except(availableContainers).ToList();
        // Containers on both sides; additions are never on the ship, so only the removals change
        // the result.
        var replaceContainers = currentContainers.Except(addContainers).Except(removeContainers).ToList();

        // Example: ship holds A as captain plus B, the list holds A, B and C, and B is chosen.
        // Then add is [C] and remove is [B], and a new captain entry for B is appended to add.
        if (replaceContainers.Contains(selectedCaptain)) removeContainers.Add(selectedCaptain);
        addContainers.Remove(selectedCaptain);
        // replace container
        addContainers.Add(new TradeShipAvatarContainerModel(selectedCaptain.AvatarId, true));

        Edit(addContainers, removeContainers);
    }

    void Edit(List<TradeShipAvatarContainerModel> addContainers, List<TradeShipAvatarContainerModel> removeContainers) {
        // The two Done handlers run in order: set IsDone first, then navigate back.
        TradeManager.ShipContainerController.EditAvatarContainers(addContainers, removeContainers)
            .Done(_ => { IsDone = true; })
            .Done(_ => { navigation.Back(true); })
            .Conflict(OnConflict)
            .AddTo(this);

    }

    void OnConflict(string message) {
        var confirm = ConfirmWindow.GenerateOK(message);
        // Waits until the message is dismissed, then closes the base window of the navigation.
        confirm.OnDisappeared = () => { navigation.BaseUI.Close(); };
    }
}
