/*
 * Drives the trade ship's container screen: a multi-column scroll list of containers, a free-space
 * label, a crew status panel, and two swappable button sets for the unselected and selected
 * states. Reset rebuilds everything from Game.User.TradeShip and creates a fresh
 * TradeShipContainerSelectionController that the button handlers read. Reset runs when the view
 * appears and whenever AvatarManager reports a deletion. Toggling an element updates the
 * controller, swaps the button sets and redraws the visible rows. Unload, lock and discard ask for
 * confirmation, then call TradeManager.ShipContainerController, running Reset on Done and showing
 * a message on Conflict.
 */
using System.Collections.Generic;
using UniLinq;
using UniRx;
using UnityEngine;

public class TradeShipContainerView : NavigationUI
{
	[SerializeField]
	private Prefab containerElementPrefab;

	[SerializeField]
	private UIGrid grid;

	[SerializeField]
	private UIButton unloadButton;

	[SerializeField]
	private UIButton lockButton;

	[SerializeField]
	private UIButton discardButton;

	[SerializeField]
	private UILabel freeSpaceLabel;

	[SerializeField]
	private UILabel nothingLabel;

	[SerializeField]
	private UIWidget unselectedButtonsView;

	[SerializeField]
	private UIWidget selectedButtonsView;

	[SerializeField]
	private UIButton avatarSelectButton;

	[SerializeField]
	private UIButton captainSelectButton;

	[SerializeField]
	private UIButton itemSelectButton;

	[SerializeField]
	private UIMultiColumnRollScrollView scrollView;

	[SerializeField]
	private TradeShipContainerStatusView statusView;

	/// <summary>
	/// Passed to scrollView.Initialize together with the container count and the element prefab.
	/// </summary>
	[SerializeField]
	private int displayCount = 10;

	/// <summary>
	/// Replaced on every InitializeScrollView, so any selection is lost whenever Reset runs.
	/// </summary>
	private TradeShipContainerSelectionController selectionController;

	public UIButton AvatarSelectButton
	{
		get
		{
			return avatarSelectButton;
		}
	}

	public UIButton CaptainSelectButton
	{
		get
		{
			return captainSelectButton;
		}
	}

	public UIButton ItemSelectButton
	{
		get
		{
			return itemSelectButton;
		}
	}

	public UIButton LockButton
	{
		get
		{
			return lockButton;
		}
	}

	public UIButton UnloadButton
	{
		get
		{
			return unloadButton;
		}
	}

	public void Initialize()
	{
	}

	protected override void WillAppear()
	{
		base.WillAppear();
		Reset();
		SingletonBehaviour<AvatarManager>.Instance.OnDeleteObservable.Subscribe(delegate
		{
			Reset();
		}).AddTo(this);
	}

	/// <summary>
	/// RefreshView has to come first, because it creates selectionController, which
	/// SwitchButtonsView and UpdateLockButton read.
	/// </summary>
	private void Reset()
	{
		RefreshView();
		SwitchButtonsView(false);
		SetupButton();
	}

	private void InitializeScrollView(List<TradeShipContainerModel> containers)
	{
		selectionController = new TradeShipContainerSelectionController(containers);
		// The scroll view calls InitForItemAtIndex with an index into
		// selectionController.containers when it sets up an element. The empty-state label is
		// shown only when there are zero containers.
		scrollView.Initialize<TradeShipContainerCompatibleElement>(selectionController.containers.Count, containerElementPrefab.gameObject, displayCount, InitForItemAtIndex);
		if (selectionController.containers.Count == 0)
		{
			nothingLabel.gameObject.SetActive(true);
		}
		else
		{
			nothingLabel.gameObject.SetActive(false);
		}
	}

	private void InitForItemAtIndex(int index, TradeShipContainerCompatibleElement element)
	{
		// The selected state comes from the controller, not the element, so each element shows the
		// selection of the container at the index it is given.
		TradeShipDeactivatableContainer tradeShipDeactivatableContainer = selectionController.containers[index];
		bool isSelected = selectionController.IsSelected(tradeShipDeactivatableContainer);
		InitializeElement(element, tradeShipDeactivatableContainer, isSelected);
	}

	private void InitializeElement(TradeShipContainerCompatibleElement element, TradeShipDeactivatableContainer container, bool isSelected)
	{
		// This toggle callback records the selection and shows the selected button set when the
		// controller reports a product selected. It then redraws the visible rows so their marks
		// follow the controller, and re-evaluates the lock button.
		element.Initialize(container.Model, delegate(bool selectState)
		{
			if (selectState)
			{
				selectionController.Select(container);
			}
			else
			{
				selectionController.Unselect(container);
			}
			SwitchButtonsView(selectionController.IsProductSelected);
			scrollView.RefleshCurrentShowIndex();
			UpdateLockButton();
		}, ShowAvatarDetail);
		element.Selection.Selected = isSelected;
		// Deactivated containers are still listed, but with touch turned off.
		element.IsTouchActive = container.IsActive;
	}

	private void ShowAvatarDetail(TradeShipAvatarContainerModel avatar)
	{
		// Clears all selection before opening the detail window, so the screen returns to the
		// unselected buttons. The window starts at the tapped avatar's index in the user's avatar
		// containers, matched by AvatarId; FindIndex yields -1 if none matches.
		selectionController.UnselectAll();
		scrollView.RefleshCurrentShowIndex();
		SwitchButtonsView(false);
		List<TradeShipAvatarContainerModel> avatarContainers = Game.User.TradeShip.AvatarContainers;
		TradeAvatarDetailWindow tradeAvatarDetailWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<TradeAvatarDetailWindow>("TradeAvatarDetailWindow", null);
		tradeAvatarDetailWindow.Initialize(avatarContainers, avatarContainers.FindIndex((TradeShipAvatarContainerModel c) => c.AvatarId == avatar.AvatarId), false);
	}

	private void SetupButton()
	{
		TradeShipModel tradeShip = Game.User.TradeShip;
		// Adding crew or products requires the ship to be home and not voyaging. Choosing a
		// captain only requires not voyaging and at least one avatar aboard.
		avatarSelectButton.isEnabled = !tradeShip.IsVoyaging && tradeShip.IsHome;
		itemSelectButton.isEnabled = !tradeShip.IsVoyaging && tradeShip.IsHome;
		captainSelectButton.isEnabled = !tradeShip.IsVoyaging && Game.User.TradeShip.AvatarContainers.Count > 0;
		UpdateLockButton();
	}

	private void UpdateLockButton()
	{
		// Enabled only when at least one selected product is still unlocked; with nothing
		// selected, Exists returns false.
		lockButton.isEnabled = selectionController.SelectedProducts.Exists((TradeShipProductContainerModel c) => !c.Locked);
	}

	private void RefreshView()
	{
		TradeShipModel tradeShip = Game.User.TradeShip;
		int capacity = tradeShip.ContainerCapacity;
		int count = tradeShip.ContainerCount;
		// The arguments are count, then capacity, for example 7 used of 20.
		freeSpaceLabel.text = Localization.Format("TradeShip.ContainerView.FreeSpace", count, capacity);
		InitializeScrollView(tradeShip.Containers);
		statusView.Apply(tradeShip.AvatarContainers);
	}

	public void OnAvatarSelectButton()
	{
		// The selection screen opens only when CheckTradeEvent reports no retirement event.
		SingletonBehaviour<AvatarEventChecker>.Instance.CheckTradeEvent(delegate(bool existsRetire)
		{
			if (!existsRetire)
			{
				TradeShipAvatarSelectView tradeShipAvatarSelectView = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeShipAvatarSelectView>();
				tradeShipAvatarSelectView.Initialize(delegate
				{
				});
				AddNavigation(tradeShipAvatarSelectView);
			}
		});
	}

	public void OnCaptainSelectButton()
	{
		SingletonBehaviour<AvatarEventChecker>.Instance.CheckTradeEvent(delegate(bool existsRetire)
		{
			if (!existsRetire)
			{
				TradeShipCaptainSelectView tradeShipCaptainSelectView = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeShipCaptainSelectView>();
				// Pushed the same way AddNavigation does it, then initialized after the push with
				// the ship's current avatar containers.
				navigation.BaseUI.AddChild(tradeShipCaptainSelectView, true);
				navigation.PushUI(tradeShipCaptainSelectView, true);
				tradeShipCaptainSelectView.InitializeWithPendingContainers(Game.User.TradeShip.AvatarContainers);
			}
		});
	}

	public void OnItemSelectButton()
	{
		TradeShipProductSelectView tradeShipProductSelectView = SingletonBehaviour<UIManager>.Instance.GenerateUI<TradeShipProductSelectView>("TradeShipProductSelectView");
		tradeShipProductSelectView.Initialize(delegate
		{
		});
		AddNavigation(tradeShipProductSelectView);
	}

	public void OnUnloadButton()
	{
		// When the controller's IsCaptainIncludeInUnselecteds is false, a balloon with the
		// captain's avatar is shown and nothing is unloaded.
		if (!selectionController.IsCaptainIncludeInUnselecteds)
		{
			string text = Localization.Get("TradeShip.ContainerView.Confirm.CaptainUnloading");
			AvatarConfirmWindow avatarConfirmWindow = AvatarConfirmWindow.GenerateOK(text, Game.User.TradeShip.CaptainAvatar);
			avatarConfirmWindow.IsBalloon = true;
			return;
		}
		// The selected lists are captured here, so the request sends what was selected when the
		// confirm window opened.
		List<TradeShipAvatarContainerModel> selectedAvatars = selectionController.SelectedAvatars;
		List<TradeShipProductContainerModel> selectedProducts = selectionController.SelectedProducts;
		TradeProductContainerConfirmWindow tradeProductContainerConfirmWindow = TradeProductContainerConfirmWindow.GenerateYesNoWithLockedConfirmIfNeed(Localization.Get("TradeShip.UnloadProduct.Confirm"), selectedProducts);
		tradeProductContainerConfirmWindow.onOK = delegate
		{
			TradeManager.ShipContainerController.RemoveContainers(selectedProducts, selectedAvatars).Done(delegate
			{
				Reset();
			}).Conflict(delegate(string msg)
			{
				ConfirmWindow.GenerateOK(msg, null);
			})
				.AddTo(this);
		};
	}

	public void OnLockButton()
	{
		List<TradeShipProductContainerModel> unlockedContainers = selectionController.SelectedProducts.Where((TradeShipProductContainerModel c) => !c.Locked).ToList();
		// The cost covers only unlocked selected containers: 3 of them at a ContainerLockCrystal
		// of 50 request 150 crystals. Already locked containers are left out of both the cost and
		// the request.
		CrystalRequest crystalRequest = new CrystalRequest(Game.User, unlockedContainers.Count * Game.Mst.TradeSetting.ContainerLockCrystal);
		TradeProductContainerConfirmWindow tradeProductContainerConfirmWindow = TradeProductContainerConfirmWindow.GenerateYesNo(Localization.Get("TradeShip.Lock.Confirm"), unlockedContainers);
		tradeProductContainerConfirmWindow.CrystalRequest = crystalRequest;
		tradeProductContainerConfirmWindow.onOK = delegate
		{
			// If the ship is retiring when OK is pressed, the screen navigates back instead of
			// sending the request.
			if (Game.User.TradeShip.IsRetiring.Value)
			{
				navigation.Back(true);
			}
			else
			{
				// Crystals are charged through crystalRequest.Execute in the first Done handler,
				// before Reset rebuilds the view.
				TradeManager.ShipContainerController.Lock(unlockedContainers).Done(delegate
				{
					crystalRequest.Execute();
				}).Done(delegate
				{
					Reset();
				}).Conflict(delegate(string msg)
				{
					ConfirmWindow.GenerateOK(msg, null);
				})
					.AddTo(this);
			}
		};
	}

	public void OnDiscardButton()
	{
		// Any coal or refined coal in the selection blocks the whole discard and shows a message
		// instead.
		if (selectionController.SelectedProducts.Any((TradeShipProductContainerModel c) => c.IsCoal || c.IsRefinedCoal))
		{
			TradeConfirm.GenerateOK(Localization.Get("TradeShip.ContainerView.DiscardCoal"), AnimationRequest.Avatar.Totter(null));
			return;
		}
		TradeProductContainerConfirmWindow tradeProductContainerConfirmWindow = TradeProductContainerConfirmWindow.GenerateYesNoWithLockedConfirmIfNeed(Localization.Get("TradeShip.Discard.Confirm"), selectionController.SelectedProducts);
		tradeProductContainerConfirmWindow.onOK = delegate
		{
			if (Game.User.TradeShip.IsRetiring.Value)
			{
				navigation.Back(true);
			}
			else
			{
				// Unlike unload, the product list is read again when OK is pressed, not captured
				// beforehand.
				TradeManager.ShipContainerController.Discard(selectionController.SelectedProducts).Done(delegate
				{
					Reset();
				}).Conflict(delegate(string msg)
				{
					ConfirmWindow.GenerateOK(msg, null);
				})
					.AddTo(this);
			}
		};
	}

	public void OnReturnButton()
	{
		SwitchButtonsView(false);
		// Clears SelectionMark on the scroll view's objects as well as in the controller, then
		// redraws the visible rows.
		scrollView.Objects.Select((GameObject go) => go.GetComponent<SelectionMark>()).Where((SelectionMark s) => s != null)
			.ToList()
			.ForEach(delegate(SelectionMark s)
			{
				s.Selected = false;
			});
		selectionController.UnselectAll();
		scrollView.RefleshCurrentShowIndex();
	}

	private void AddNavigation(BaseUI view)
	{
		navigation.BaseUI.AddChild(view, true);
		navigation.PushUI(view, true);
	}

	private void SwitchButtonsView(bool isProductSelected)
	{
		// Exactly one of the two button sets is active at a time.
		unselectedButtonsView.gameObject.SetActive(!isProductSelected);
		selectedButtonsView.gameObject.SetActive(isProductSelected);
		ActiveDiscardOrRemove();
	}

	private void ActiveDiscardOrRemove()
	{
		TradeShipModel tradeShip = Game.User.TradeShip;
		// Unload is offered at home, and discard while voyaging or away from home. Discard stays
		// visible but disabled whenever an avatar is selected.
		unloadButton.gameObject.SetActive(tradeShip.IsHome);
		discardButton.gameObject.SetActive(tradeShip.IsVoyaging || !tradeShip.IsHome);
		if (selectionController.IsAvatarSelected)
		{
			discardButton.isEnabled = false;
		}
		else
		{
			discardButton.isEnabled = true;
		}
	}
}
