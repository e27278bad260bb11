/*
 * Shows the pre-departure screen for the trade ship, with ship status, a destination summary or
 * alert, a scrolling container list and a voyage button. Each time the view appears it copies the
 * ship's container lists and redraws. When an avatar is deleted, the lists are rebuilt without
 * that avatar's containers. Pressing the voyage button runs a trade-event check and then a chain
 * of confirmation promises. Each check either resolves at once or shows a dialog whose result
 * decides whether the chain continues. The voyage starts, and the screen closes, only after the
 * whole chain resolves.
 */
using System.Collections.Generic;
using UnityEngine;
using UniLinq;
using UniRx;
using UniPromise;
using Model;

public class ConfirmVoyageView : NavigationUI {

	const int DisplayCount = 12;

	[SerializeField] TradeCitySummaryView summaryView;
	[SerializeField] GameObject destinationAlertView;
	[SerializeField] GameObject retireView;
	[SerializeField] UILabel retireTimeLabel;
	[SerializeField] TradeShipContainerStatusView containerStatusView;
	[SerializeField] UIMultiColumnRollScrollView scrollView;
	[SerializeField] Prefab containerElementPrefab;
	[SerializeField] UILabel durabilityLabel;
	[SerializeField] UILabel fuelLabel;
	[SerializeField] UILabel moneyLabel;
	[SerializeField] UIButton voyageButton;
	/// <summary>
	/// Working copies rather than the ship's own lists. They are filtered when an avatar is
	/// deleted, and containers is reordered in place by InitializeScrollView.
	/// </summary>
	List<TradeShipContainerModel> containers;
	List<TradeShipAvatarContainerModel> avatarContainers;
	/// <summary>
	/// Receives the tab the player should be sent to when a blocking check's OK dialog closes. It
	/// is set through Initialize.
	/// </summary>
	System.Action<TradeShipView.Tab> onConfirmBlocked;

	public UIButton VoyageButton { get { return voyageButton; } }

	public void Initialize (System.Action<TradeShipView.Tab> onConfirmBlocked)
	{
		this.onConfirmBlocked = onConfirmBlocked;
	}

	protected override void WillAppear()
	{
		base.WillAppear ();

		// Copying means the captain-first reordering in InitializeScrollView touches this list,
		// not the ship's collection.
		containers = new List<TradeShipContainerModel> (Game.User.TradeShip.Containers);
		avatarContainers = new List<TradeShipAvatarContainerModel> (Game.User.TradeShip.AvatarContainers);

		RefreshView ();

		var tradeShip = Game.User.TradeShip;
		// While retiring, the label counts down the current event's ending timer, and the whole
		// base UI closes when that timer completes. AddTo ties the subscription to this
		// component's lifetime.
		if (tradeShip.Voyage.IsRetiring.Value) {
			tradeShip.Voyage.CurrentEvent.EndingTimer.Subscribe (time => {
				retireTimeLabel.text = TradeDecorator.GetTradeTimeText (time);
			}, () => {
				navigation.BaseUI.Close ();
			}).AddTo (this);
		}

		// Both lists are rebuilt from the ship's current data, not from the existing copies, minus
		// the deleted avatar's containers. The view is then redrawn.
		SingletonBehaviour<AvatarManager>.Instance.OnDeleteObservable.Subscribe (retireAvatar => {
			containers = Game.User.TradeShip.Containers.Where (c => {
				return !IsRetireContainer (c, retireAvatar);
			}).ToList ();
			avatarContainers = Game.User.TradeShip.AvatarContainers.Where (c => {
				return !IsRetireContainer (c, retireAvatar);
			}).ToList ();
			RefreshView ();
		}).AddTo (this);
	}

	/// <summary>
	/// Plain containers are never treated as belonging to the avatar. Avatar containers match only
	/// when AvatarId equals the deleted avatar's id.
	/// </summary>
	bool IsRetireContainer (TradeShipContainerModel container, AvatarModel retireAvatar)
	{
		var avatarContainer = container as TradeShipAvatarContainerModel;
		if (avatarContainer == null) {
			return false;
		}
		return avatarContainer.AvatarId == retireAvatar.id;
	}

	void ApplyShipStatus (TradeShipModel tradeShip)
	{
		fuelLabel.color = Color.white;
		fuelLabel.text = TradeDecorator.StatusFuel (tradeShip, true);

		durabilityLabel.color = Color.white;
		durabilityLabel.text = TradeDecorator.StatusDurability (tradeShip, true);

		moneyLabel.text = tradeShip.CurrentMoney.ToString ();
	}

	/// <summary>
	/// All three panels are hidden first, then one is shown: the retire view while retiring, the
	/// alert when no destination is set, and otherwise the summary. The summary uses the route from
	/// the current city to the destination.
	/// </summary>
	void ApplyDestination (TradeShipModel tradeShip)
	{
		summaryView.gameObject.SetActive (false);
		destinationAlertView.SetActive (false);
		retireView.SetActive (false);

		if (tradeShip.Voyage.IsRetiring.Value) {
			retireView.SetActive (true);
			return;
		}

		Model.MstCity destination = tradeShip.DestinationCity;
		if (destination == null) {
			destinationAlertView.SetActive (true);
			summaryView.gameObject.SetActive (false);
		}else{
			destinationAlertView.SetActive (false);
			summaryView.gameObject.SetActive (true);
			var tradeShipCity = tradeShip.Cities.Find (c => c.MstCity == destination);
			var route = Game.Mst.OceanRoutes.Find (m => m.FromMstCity == tradeShip.CurrentCity.MstCity && m.ToMstCity == destination);
			summaryView.Setup (tradeShip, tradeShipCity, route);
		}
	}

	/// <summary>
	/// The captain's container is moved to the top before the scroll view is rebuilt for the
	/// current container count.
	/// </summary>
	void InitializeScrollView ()
	{
		containers.MoveToTop (c => {
			var avatarContainer = c as TradeShipAvatarContainerModel;
			if (avatarContainer == null) {
				return false;
			}
			return avatarContainer.IsCaptain;
		});
		scrollView.Initialize<TradeShipContainerCompatibleElement> (containers.Count, containerElementPrefab.gameObject, DisplayCount, InitForItemAtIndex);
	}

	/// <summary>
	/// Elements are display-only here, so the selection callback ignores its argument and the
	/// selection mark is cleared.
	/// </summary>
	void InitForItemAtIndex (int index, TradeShipContainerCompatibleElement element)
	{
		var container = containers [index];
		element.Initialize (container, (bool _) => {
			/* do nothing */
		}, null);
		element.Selection.Selected = false;
	}

	void RefreshView ()
	{
		var tradeShip = Game.User.TradeShip;
		InitializeScrollView ();
		ApplyShipStatus (tradeShip);
		ApplyDestination (tradeShip);
		containerStatusView.Apply (avatarContainers);
		// Hiding the button while retiring means a voyage cannot be started from this screen
		// during a retirement.
		voyageButton.gameObject.SetActive (!tradeShip.Voyage.IsRetiring.Value);
	}

	public void OnVoyageButton ()
	{
		// If the check reports a retirement, nothing more happens and the confirmations are
		// skipped.
		SingletonBehaviour<AvatarEventChecker>.Instance.CheckTradeEvent (existsRetire => {
			if (existsRetire) {
				/* do nothing */
			} else {
				ExecVoyage ();
			}
		});
	}

	void ExecVoyage ()
	{
		// The voyage request is sent only after every confirmation resolves. A rejection or a
		// pending check leaves the screen open.
		ConfirmVoyage ().Done (_ => {
			TradeManager.VoyageController.Voyage ().Done (__ => {
				navigation.BaseUI.Close ();
			}).AddTo (this);
		}).AddTo (this);
	}

	/// <summary>
	/// True as soon as any avatar controller reports it has not left the trade ship.
	/// </summary>
	bool ExistsLeavingCrew ()
	{
		return AvatarManager.Avatars.Controllers.Exists (c => {
			return !c.IsLeftTradeShip ();
		});
	}

	/// <summary>
	/// Each Then runs only after the previous check resolves, so the first check that stops ends
	/// the chain. Destination, avatar, captain, empty fuel, durability, repair and leaving-crew use
	/// OK dialogs that reject. Low fuel, dress code and an empty product container use yes/no
	/// dialogs that continue only on Yes.
	/// </summary>
	Promise<Unit> ConfirmVoyage ()
	{
		return ConfirmDestination ()
			.Then (_ => ConfirmAnyAvatar ())
			.Then (_ => ConfirmCaptain ())
			.Then (_ => ConfirmFuelEmpty ())
			.Then (_ => ConfirmFuelEnough ())
			.Then (_ => ConfirmLeavingCrew ())
			.Then (_ => ConfirmVoyagableDurability ())
			.Then (_ => ConfirmRepairDone ())
			.Then (_ => ConfirmDressCode ())
			.Then (_ => ConfirmProductContainerEmpty ());
	}

	/// <summary>
	/// With no avatar containers, the OK dialog rejects, and the Fail handler sends the player to
	/// the Container tab.
	/// </summary>
	Promise<Unit> ConfirmAnyAvatar ()
	{
		if (Game.User.TradeShip.AvatarContainers.Any ()) {
			return new ResolvedPromise<Unit> (Unit.Default);
		}
		return ConfirmWindowPromise (Localization.Get ("TradeShip.ButlerMessage.NothingAvatar"), AnimationRequest.Avatar.Tired ())
			.Fail (_ => onConfirmBlocked (TradeShipView.Tab.Container));
	}

	/// <summary>
	/// A null CaptainAvatarId blocks departure and redirects the player to the Container tab.
	/// </summary>
	Promise<Unit> ConfirmCaptain ()
	{
		if (Game.User.TradeShip.CaptainAvatarId != null) {
			return new ResolvedPromise<Unit> (Unit.Default);
		}
		return ConfirmWindowPromise (Localization.Get ("TradeShip.ButlerMessage.CaptainNotChoose"), AnimationRequest.Avatar.Tired ())
			.Fail (_ => onConfirmBlocked (TradeShipView.Tab.Container));
	}

	Promise<Unit> ConfirmDestination ()
	{
		if (Game.User.TradeShip.DestinationCity != null) {
			return new ResolvedPromise<Unit> (Unit.Default);
		}
		return ConfirmWindowPromise (Localization.Get ("TradeShip.Message.NotDestination"), AnimationRequest.Avatar.Tired ())
			.Fail (_ => onConfirmBlocked (TradeShipView.Tab.Destination));
	}

	/// <summary>
	/// The check passes when any product container exists or the current city is not home. It only
	/// asks when leaving home with none.
	/// </summary>
	Promise<Unit> ConfirmProductContainerEmpty ()
	{
		if (Game.User.TradeShip.ProductContainers.Count > 0 || !Game.User.TradeShip.CurrentCity.MstCity.IsHome) {
			return new ResolvedPromise<Unit> (Unit.Default);
		}
		return ConfirmWindowPromise (Localization.Get ("TradeShip.CaptainMessage.ProductContainerEmpty"), AnimationRequest.Avatar.Unskillful (), true);
	}

	Promise<Unit> ConfirmFuelEnough ()
	{
		if (Game.User.TradeShip.IsDestinationReachableByCurrentFuel ()) {
			return new ResolvedPromise<Unit> (Unit.Default);
		}
		return ConfirmWindowPromise (Localization.Get ("TradeShip.CaptainMessage.FuelNotEnough"), AnimationRequest.Avatar.Unskillful (), true);
	}

	/// <summary>
	/// Zero or less fuel blocks departure and redirects to the Charge tab. Fuel that is present but
	/// short is handled later by ConfirmFuelEnough as a yes/no warning.
	/// </summary>
	Promise<Unit> ConfirmFuelEmpty ()
	{
		if (Game.User.TradeShip.CurrentFuel > 0) {
			return new ResolvedPromise<Unit> (Unit.Default);
		}
		return ConfirmWindowPromise (Localization.Get ("TradeShip.CaptainMessage.FuelEmpty"), AnimationRequest.Avatar.Tired ())
			.Fail (_ => onConfirmBlocked (TradeShipView.Tab.Charge));
	}

	Promise<Unit> ConfirmDressCode ()
	{
		if (Game.User.TradeShip.IsMetDressCode (Game.User.TradeShip.DestinationCity)) {
			return new ResolvedPromise<Unit> (Unit.Default);
		}
		// The returned deferred settles only once the tutorial manager runs the inserted callback
		// and the player answers Yes.
		var deferred = new Deferred<Unit> ();
		SingletonBehaviour<TutorialManager>.Instance.Insert (SupplementalTutorialModel.Categories.TradeDressCodeShortage, () => {
			ConfirmWindowPromise (Localization.Get ("TradeShip.CaptainMessage.DressCodeNotEnough"), AnimationRequest.Avatar.Unskillful (), true).Done (_ => {
				deferred.Resolve (Unit.Default);
			});
		}, true);
		return deferred;
	}

	Promise<Unit> ConfirmVoyagableDurability ()
	{
		// Insufficient durability blocks departure and redirects to the Status tab.
		if (Game.User.TradeShip.IsVoyagableDurability) {
			return new ResolvedPromise<Unit> (Unit.Default);
		}
		return ConfirmWindowPromise (Localization.Get ("TradeShip.CaptainMessage.NotVoyagableDurability"), AnimationRequest.Avatar.Tired ())
			.Fail (_ => onConfirmBlocked (TradeShipView.Tab.Status));
	}

	Promise<Unit> ConfirmRepairDone ()
	{
		// An ongoing repair blocks departure through a rejecting OK dialog, with no tab redirect.
		if (Game.User.TradeShip.IsRepairing.Value) {
			return ConfirmWindowPromise (Localization.Get ("TradeShip.CaptainMessage.RepairNotDone"), AnimationRequest.Avatar.Tired ());
		}
		return new ResolvedPromise<Unit> (Unit.Default);
	}

	Promise<Unit> ConfirmLeavingCrew ()
	{
		if (ExistsLeavingCrew ()) {
			return ConfirmWindowPromise (Localization.Get ("TradeShip.ButlerMessage.LeavingAvatar"), AnimationRequest.Avatar.Idle ());
		}
		return new ResolvedPromise<Unit> (Unit.Default);
	}

	/// <summary>
	/// The captain speaks if one is set, otherwise the butler does. OK windows reject whenever they
	/// disappear. Yes/no windows resolve only when IsOK is true, so a No leaves the promise
	/// pending. confirm is declared first so the handlers can read its IsOK.
	/// </summary>
	Promise<Unit> ConfirmWindowPromise (string message, AnimationRequest animation, bool isYesNo = false)
	{
		var deferred = new Deferred<Unit> ();
		AvatarConfirmWindow confirm = null;
		var captain = Game.User.TradeShip.CaptainAvatar;
		if (captain == null) {
			if (isYesNo) {
				confirm = AvatarConfirmWindow.GenerateYesNoAsButler (message, animation);
				confirm.IsBalloon = true;
				confirm.OnDisappeared = () => {
					if (confirm.IsOK) {
						deferred.Resolve (Unit.Default);
					}
				};
			} else {
				confirm = AvatarConfirmWindow.GenerateOKAsButler (message, animation);
				confirm.IsBalloon = true;
				confirm.OnDisappeared = () => {
					deferred.Reject (null);
				};
			}
		} else {
			if (isYesNo) {
				confirm = AvatarConfirmWindow.GenerateYesNo (message, captain, animation);
				confirm.IsBalloon = true;
				confirm.OnDisappeared = () => {
					if (confirm.IsOK) {
						deferred.Resolve (Unit.Default);
					}
				};
			} else {
				confirm = AvatarConfirmWindow.GenerateOK (message, captain, animation);
				confirm.IsBalloon = true;
				confirm.OnDisappeared = () => {
					deferred.Reject (null);
				};
			}
		}
		return deferred;
	}
}
