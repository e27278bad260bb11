/*
 * Lets the player choose which avatars ride in the trade ship's containers, then saves the change.
 * Three lists are kept: the saved containers, the pending selection, and every row shown in the
 * scroll view. The shown rows are the saved containers plus a new, unsaved container for each
 * avatar that is available and workable. Element taps, the detail window and the sort window all
 * change the pending selection through SelectAction, then refresh the labels and the decide
 * button. OnDecide runs a chain of checks, then either pushes the captain view or sends the added
 * and removed containers to the server. After a captain view finishes, WillAppear reloads saved
 * data and OnAppear closes this view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Diagnostics;
using UniLinq;
using UniPromise;

public class TradeShipAvatarSelectView : NavigationUI {

    [SerializeField] private UIGrid grid;
    [SerializeField] private Prefab elementPrefab;
    [SerializeField] private UIRollScrollView scrollView;
    [SerializeField] private UIButton decideButton;
    [SerializeField] private UILabel decideButtonLabel;
    [SerializeField] private UILabel selectedAvatarlabel;
    [SerializeField] private UILabel availableLabel;
    [SerializeField] private GameObject nothingLabel;

    /// <summary>
    /// Callback that Done runs after a successful save or a finished captain selection, before
    /// navigating back.
    /// </summary>
    private Action onDecide;
    /// <summary>
    /// Set only when OnDecide pushes a captain view; WillAppear and OnAppear check its IsDone to
    /// close this view on return.
    /// </summary>
    private TradeShipCaptainSelectView captainSelectView;
    /// <summary>
    /// Every container shown in the scroll view, indexed by row position.
    /// </summary>
    private List<TradeShipAvatarContainerModel> availableContainers = new List<TradeShipAvatarContainerModel>();
    /// <summary>
    /// Pending selection; it is compared with originalSelectedContainers to work out what to add
    /// and what to remove.
    /// </summary>
    private List<TradeShipAvatarContainerModel> selectedContainers = new List<TradeShipAvatarContainerModel>();
    /// <summary>
    /// Containers as saved on the ship when last loaded.
    /// </summary>
    private List<TradeShipAvatarContainerModel> originalSelectedContainers = new List<TradeShipAvatarContainerModel>();


    /// <summary>
    /// Must run before the view is used: it fills the lists, builds the scroll view and subscribes
    /// to avatar deletion.
    /// </summary>
    public void Initialize(Action onDecide)
    {
        this.onDecide = onDecide;

        InitializeContainers(
            Game.User.TradeShip.AvatarContainers, 
            Game.User.Avatars
        );
        InitializeScrollView();
        RefreshView();

        // When an avatar is deleted, the lists are rebuilt from the saved ship data and the user's
        // avatars with that id left out, so any pending choices are dropped too. AddTo(this) ends
        // the subscription when this component is destroyed.
        SingletonBehaviour<AvatarManager>.Instance
            .OnDeleteObservable
            .Subscribe(retireAvatar => {
                var newSelectedContainers = Game.User.TradeShip.AvatarContainers
                    .Where(c => c.AvatarId != retireAvatar.id)
                    .ToList();
                var newAvailableAvatars = Game.User.Avatars
                    .Where(a => a.id != retireAvatar.id)
                    .ToList();
                InitializeContainers(newSelectedContainers, newAvailableAvatars);
                RefreshView();
            })
            .AddTo(this);
    }

    private void RefreshView()
    {
        // With nothing to list, the scroll view is hidden and the placeholder label is shown
        // instead of reloading with zero rows.
        if (availableContainers.Count > 0) {
            nothingLabel.SetActive(false);
            scrollView.gameObject.SetActive(true);
            scrollView.Reload(availableContainers.Count);
        }
        else {
            nothingLabel.SetActive(true);
            scrollView.gameObject.SetActive(false);
        }

        UpdateDecideButton();
        UpdateCapacityLabel();
    }

    /// <summary>
    /// Resets all three lists. Each passed container counts as saved, selected and listed, and each
    /// avatar that is both IsAvailable and Workable gets a new non-captain container that is listed
    /// but not selected. Callers that need to keep a pending selection must restore it afterwards,
    /// as OnSortButton does.
    /// </summary>
    private void InitializeContainers(List<TradeShipAvatarContainerModel> containers, List<AvatarModel> avatars)
    {
        availableContainers.Clear();
        selectedContainers.Clear();
        originalSelectedContainers.Clear();
        containers.ForEach(container => {
            selectedContainers.Add(container);
            originalSelectedContainers.Add(container);
            availableContainers.Add(container);
        });
        avatars
            .FindAll(a => a.IsAvailable && a.Workable)
            .ForEach(avatar => {
                var dummyContainer = new TradeShipAvatarContainerModel(
                    avatarId: avatar.id.Value, 
                    isCaptain: false
                );
                availableContainers.Add(dummyContainer);
            });

        availableContainers.MoveToTop(c => c.IsCaptain);
    }

    private void InitializeScrollView()
    {
        // Only the returned elements are filled here, and the loop stops early when there are
        // fewer containers than elements; later rows are filled through onUpdateItem as elements
        // are reused for new indexes.
        var elements = scrollView.Initialize(availableContainers.Count, elementPrefab.gameObject, 8);
        for (int i = 0; i < elements.Count; ++i) {
            if (i >= availableContainers.Count) { break; }
            var element = elements[i].GetComponent<TradeShipAvatarSelectElement>();
            InitForItemAtIndex(i, element);
        }

        scrollView.onUpdateItem = (index, obj) => {
            var element = obj.GetComponent<TradeShipAvatarSelectElement>();
            InitForItemAtIndex(index, element);
        };
    }

    /// <summary>
    /// Each row gets its pending selection state and whether it was in the saved set, plus the tap
    /// and detail callbacks.
    /// </summary>
    private void InitForItemAtIndex(int index, TradeShipAvatarSelectElement element)
    {
        var container = availableContainers[index];
        element.Initialize(
            container, 
            selectedContainers.Contains(container), 
            originalSelectedContainers.Contains(container), 
            OnSelect,
            OnDetailAvatar
        );
    }

    /// <summary>
    /// The button is enabled whenever a captain is still needed, labelled for captain selection;
    /// otherwise it is enabled only when Difference between the saved and pending lists returns
    /// something.
    /// </summary>
    private void UpdateDecideButton()
    {
        if (IsCaptainSelectRequired()) {
            decideButton.isEnabled = true;
            decideButtonLabel.text = Localization.Get("TradeShip.AvatarSelectView.Decide.SelectCaptain");
            return;
        }

        var difference = originalSelectedContainers.Difference(selectedContainers).ToList();
        decideButton.isEnabled = !(difference.Count == 0);
        decideButtonLabel.text = Localization.Get("TradeShip.AvatarSelectView.Decide.Excecute");
    }

    /// <summary>
    /// The second label shows free capacity from GetEmptyCount, not the number of listed avatars.
    /// </summary>
    private void UpdateCapacityLabel()
    {
        selectedAvatarlabel.text = selectedContainers.Count.ToString();
        availableLabel.text = GetEmptyCount().ToString();
    }

    private void OnSelect(TradeShipAvatarSelectElement element)
    {
        // The mark becomes true only when the container was just added; a removal or a refused add
        // both leave it false.
        element.Selection = SelectAction(
            container: element.Container,
            messagePosition: element.transform.position
        );
        UpdateCapacityLabel();
        UpdateDecideButton();

    }

    /// <summary>
    /// Toggles a container in the pending selection and returns its new state. An add is refused
    /// when pending avatars plus product containers already reach capacity: with capacity 10 and 4
    /// products, a 7th avatar is refused because 6 + 4 &gt;= 10, and a message pops up at
    /// messagePosition. Removal is never refused.
    /// </summary>
    private bool SelectAction(TradeShipAvatarContainerModel container, Vector3 messagePosition)
    {
        if (selectedContainers.Contains(container)) {
            selectedContainers.Remove(container);
            return false;
        }
        else {
            var tradeShip = Game.User.TradeShip;
            if (selectedContainers.Count + tradeShip.ProductContainers.Count >= tradeShip.ContainerCapacity) {
                SingletonBehaviour<PopupMessageNotifier>.Instance
                    .NoticeMessageOnUI(
                        message: Localization.Get("TradeShip.ContainerView.CapacityOver"), 
                        position: messagePosition
                    );
                return false;
            }
            else {
                selectedContainers.Add(container);
                return true;
            }
        }
    }

    private void OnDetailAvatar(TradeShipAvatarSelectElement element)
    {
        // The detail window pages through the whole listed set, starting at the tapped avatar
        // found by id; selection is matched by avatar id rather than by container instance.
        var detailWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<TradeShipAvatarSelectDetailWindow>("TradeShipAvatarSelectDetailWindow");
        detailWindow.Initialize(
            avatarContainers: availableContainers, 
            initIndex: availableContainers.FindIndex(c => c.AvatarId == element.Container.AvatarId),
            isShowDecideButton: true
        );
        detailWindow.UpdateSelection(
            selection: selectedContainers.Exists(c => c.AvatarId == element.Container.AvatarId)
        );
        detailWindow.UpdateCountLabel(
            containerCount: selectedContainers.Count, 
            emptyCount: GetEmptyCount()
        );
        // Toggling inside the window goes through the same SelectAction, then the scroll view is
        // reloaded so its rows pick up the change. Both subscriptions are tied to the window and
        // end with it.
        detailWindow
            .SelectionObservable
            .Subscribe(container => {
                detailWindow.UpdateSelection(
                    selection: SelectAction(container, detailWindow.PopupMessagePivot)
                );
                scrollView.Reload(availableContainers.Count);
                UpdateCapacityLabel();
                UpdateDecideButton();
                detailWindow.UpdateCountLabel(
                    containerCount: selectedContainers.Count, 
                    emptyCount: GetEmptyCount()
                );
            })
            .AddTo(detailWindow);
        // Paging to another avatar only redraws the window's mark from the pending selection.
        detailWindow
            .ChangeIndexObservable
            .Subscribe(container => {
                detailWindow.UpdateSelection(
                    selection: selectedContainers.Exists(c => c.AvatarId == container.AvatarId)
                );
            })
            .AddTo(detailWindow);
    }

    /// <summary>
    /// The sort window gets the listed avatars and returns them in a new order, and the list is
    /// rebuilt in that order.
    /// </summary>
    public void OnSortButton()
    {
        var sortWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarSortWindow>();
        sortWindow.Initialize(availableContainers.Select(c => c.Avatar).ToList(), "TradeShipAvatarSortView");
        sortWindow
            .OnSortObservable
            .Subscribe(list => {
                var sortedContainers = new List<TradeShipAvatarContainerModel>();
                var dummyAvatars = new List<AvatarModel>();
                // Avatars that are selected or saved keep their existing container object, so the
                // selection lists still match them. All others get new containers from
                // InitializeContainers, which again drops any avatar that is not available and
                // workable.
                foreach (var am in list) {
                    if (selectedContainers.Exists(a => a.AvatarId == am.id) || originalSelectedContainers.Exists(a => a.AvatarId == am.id)) {
                        sortedContainers.Add(availableContainers.Find(c => c.AvatarId == am.id));
                    }
                    else {
                        dummyAvatars.Add(am);
                    }
                }
                // The sorted containers are passed in as the saved set, so the selected and saved
                // lists are copied first and put back afterwards. The original lists are cleared
                // inside this call, so the lookups above must finish first.
                var keepSelected = selectedContainers.ToList();
                var keepOriginal = originalSelectedContainers.ToList();
                InitializeContainers(sortedContainers, dummyAvatars);
                selectedContainers.Clear();
                selectedContainers.AddRange(keepSelected);
                originalSelectedContainers.Clear();
                originalSelectedContainers.AddRange(keepOriginal);
                RefreshView();
            })
            .AddTo(this);
    }

    /// <summary>
    /// True when at least one avatar is pending but none of them is captain. An empty selection
    /// needs no captain, so clearing the ship goes straight to saving.
    /// </summary>
    private bool IsCaptainSelectRequired()
    {
        return (selectedContainers.Count > 0 && !selectedContainers.Exists(c => c.IsCaptain));
    }

    /// <summary>
    /// Free container slots: capacity 10 with 4 product containers and 3 pending avatars leaves 3.
    /// At zero, SelectAction refuses further adds.
    /// </summary>
    private int GetEmptyCount()
    {
        var tradeShip = Game.User.TradeShip;
        var selectedCount = selectedContainers.Count;
        return tradeShip.ContainerCapacity - tradeShip.ProductContainers.Count - selectedCount;
    }


    #region NavigationUI

    /// <summary>
    /// After a finished captain view, the lists reload from saved data; OnAppear then closes this
    /// view under the same check.
    /// </summary>
    protected override void WillAppear()
    {
        base.WillAppear();

        if (captainSelectView != null && captainSelectView.IsDone) {
            InitializeContainers(Game.User.TradeShip.AvatarContainers, Game.User.Avatars);
            scrollView.Reload(availableContainers.Count);
        }
    }

    protected override void OnAppear()
    {
        base.OnAppear();

        if (captainSelectView != null && captainSelectView.IsDone) {
            Done();
        }
    }

    #endregion


    #region IBUtton Action

    /// <summary>
    /// Checks run in order and the first failure stops the decision: the tutorial limit of three
    /// avatars, a retire event reported by CheckTradeEvent, pending proposals or related
    /// activities, then the captain choice.
    /// </summary>
    public void OnDecide()
    {
        if (Game.User.TradeShip.Tutorial.RestrictAvatarContainer && selectedContainers.Count > 3) {
            var message = Localization.Get("TradeShip.Tutorial.RestrictAvatarContainers");
            AvatarConfirmWindow.GenerateOKAsButler(message);
            return;
        }

        SingletonBehaviour<AvatarEventChecker>.Instance.CheckTradeEvent(existsRetire => {
            if (existsRetire) { return; }

            if (ExistsBringFriend() || ExistsMarriageActivity() || ExistsProposalSent() || ExistsProposalReceived() || ExistsProposalHesitant()) {
                var message = Localization.Get("TradeShip.AvatarSelectView.RemainProposals");
                TradeConfirm.GenerateOK(message, AnimationRequest.Avatar.Unskillful());
                return;
            }

            if (IsCaptainSelectRequired()) {
                captainSelectView = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeShipCaptainSelectView>();
                navigation.BaseUI.AddChild(captainSelectView);
                navigation.PushUI(captainSelectView);
                // The captain view gets the pending selection; once it reports IsDone, WillAppear
                // and OnAppear reload and close this view on return.
                captainSelectView.InitializeWithPendingContainers(selectedContainers);
            }
            else {
                // Set differences give the change to send: saved {A, B} and pending {B, C} give
                // add [C] and remove [A].
                var addContainers = selectedContainers.Except(originalSelectedContainers).ToList();
                var removeContainers = originalSelectedContainers.Except(selectedContainers).ToList();
                Edit(addContainers, removeContainers);
            }
        });
    }

    /// <summary>
    /// True if any pending avatar has a visible NPC spouse schedule.
    /// </summary>
    private bool ExistsBringFriend()
    {
        var schedules = IngameController.Instance.User.NpcSpouseSchedules;

        return selectedContainers.Exists(c =>
            schedules.Exists(s =>
                s.IsVisible &&
                s.AvatarId == c.AvatarId
            )
        );
    }

    private bool ExistsMarriageActivity()
    {
        return selectedContainers.Exists(c => 
            c.Avatar.MarriageActivity
        );
    }

    private bool ExistsProposalSent()
    {
        return selectedContainers.Exists(c =>
            Game.User.Proposals.SentExists(c.Avatar)
        );
    }

    private bool ExistsProposalReceived()
    {
        return selectedContainers.Exists(c =>
            Game.User.Proposals.Pending(c.Avatar)
        );
    }

    private bool ExistsProposalHesitant()
    {
        return selectedContainers.Exists(c =>
            Game.User.Proposals.Hesitant(c.Avatar)
        );
    }

    /// <summary>
    /// On success the caller is notified and this view closes; on a conflict the server's message
    /// is shown.
    /// </summary>
    private void Edit(List<TradeShipAvatarContainerModel> addContainers, List<TradeShipAvatarContainerModel> removeContainers)
    {
        TradeManager.ShipContainerController
            .EditAvatarContainers(addContainers, removeContainers)
                .Done(_ => {
                    Done();
                })
                .Conflict(OnConflict)
                .AddTo(this);
    }

    /// <summary>
    /// onDecide must already be set by Initialize; the callback runs before navigating back.
    /// </summary>
    private void Done()
    {
        onDecide();
        navigation.Back();
    }

    /// <summary>
    /// Closing the message window closes the whole navigation base UI, not just this view.
    /// </summary>
    private void OnConflict(string message)
    {
        var confirmWindow = ConfirmWindow.GenerateOK(message, null);
        confirmWindow.OnDisappeared = () => {
            navigation.BaseUI.Close();
        };
    }

    #endregion

}
