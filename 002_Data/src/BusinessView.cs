/*
 * Drives the business screen: it loads or creates the current BusinessModel, lists its own and
 * friend request slots, shows projected rewards, and starts the business or pays to recall it.
 * Initialize chooses between the closed view, used when no starts remain, and LoadModels followed
 * by UpdateView. UpdateView rebuilds the items, the start button and the labels together. Item
 * callbacks open appointment or friend dispatcher windows that report back to refresh the view.
 * Server conflicts end in a message dialog, after which the screen closes.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UniPromise;
using UnityEngine;

public class BusinessView : BaseUI
{
	[SerializeField] private Prefab itemPrefab;
	[SerializeField] private Prefab friendItemPrefab;
	[SerializeField] private GameObject loadingIconPos;
	[SerializeField] private UIGrid grid;
	[SerializeField] private BannerLoader bannerLoader;
	[SerializeField] private UILabel periodLabel;
	[SerializeField] private UIButton startingButton;
	[SerializeField] private UILabel remainCountLabel;
	[SerializeField] private GameObject disableRemainCount;
	[SerializeField] private GameObject endBusinessMessage;
	[SerializeField] private UILabel rideRateLabel;
	[SerializeField] private UILabel rewardPointLabel;
	[SerializeField] private UILabel rewardExpLabel;
	[SerializeField] private UILabel rewardMoneyLabel;
	[SerializeField] private UILabel rewardRankPointLabel;
	[SerializeField] private UILabel rewardTrendBonusLabel;
	[SerializeField] private UIButton recallButton;
	private BusinessRewardView businessRewardView;
	private CollaboratorAvatarListView collaboratorAvatarListView;

	public Action onStart;
	public Action onRecall;

	private BusinessModel business;

	private BusinessAppointmentWindow appointmentWindow;
	/// <summary>
	/// Both dialogs are kept so the recall flow opens each one only once per view.
	/// </summary>
	private ButlerUseMoneyWindow moneyDialog;
	private ButlerUseCrystalWindow butlerCrystalWindow;

	private void Start()
	{
		var evt = EvtBusiness.Current;
		if (evt == null) {
			return;
		}
		periodLabel.text = Localization.Format("BusinessView.Period", new object[]{evt.startAt.ToString("M/d H:mm"), evt.endAt.ToString("M/d H:mm")});
		bannerLoader.LoadImage(evt.bannerPath, true);
		// The start button stays disabled, with the disabled-count overlay shown, until
		// SetStartingButton sees a dispatchable model.
		startingButton.isEnabled = false;
		disableRemainCount.SetActive(true);
	}

	public void Initialize()
	{
		var ingame = IngameController.Instance;
		var remainCount = ingame.Business.RemainStartCount;
		// With no starts left, the stored business is shown as closed with only the recall button,
		// and nothing is fetched.
		if (remainCount <= 0) {
			business = ingame.Business;
			UpdateViewCloseOfBusiness();
		} else {
			LoadingIcon.InstantiateTo(loadingIconPos, false, LoadingIcon.Type.Default);
			LoadModels(
				ingame.User.Id,
				() => {
					// Both callbacks run after a server round trip, so they return quietly if the
					// view was destroyed in the meantime.
					if (AlreadyDestroyed()) {
						return;
					}
					UpdateView();
				},
				(message) => {
					if (AlreadyDestroyed()) {
						return;
					}
					ShowMessageAndClose(message);
				}
			);
		}
	}

	private void UpdateViewCloseOfBusiness()
	{
		endBusinessMessage.SetActive(true);
		recallButton.gameObject.SetActive(true);
		startingButton.gameObject.SetActive(false);
	}

	private void ShowMessageAndClose(string message)
	{
		var confirm = ConfirmWindow.GenerateOK(message, null);
		confirm.OnDisappeared = () => {
			// Once the dialog is dismissed, an ended event unlinks the avatars and swaps this view
			// for the reward view; otherwise the whole window closes.
			if (!EvtBusiness.Current.IsActive) {
				BusinessManager.Instance.UnlinkAllAvatars();
				ShowReward();
				navigation.RemoveUI(this);
				return;
			}
			navigation.BaseUI.Close();
		};
	}

	private void LoadModels(int userId, Action onSuccess, Action<string> onConflict)
	{
		BusinessManager.Instance.LoadBusiness()
			.Done(_ => {
				var business = IngameController.Instance.Business;
				// A null business skips the remaining count test below and goes on to
				// CreateBusiness.
				if (SceneContext.IsHome 
					&& EvtBusiness.Current.IsActive 
					&& (business == null || business.RemainStartCount > 0)) {
					// A fresh business is created when none exists, when it is new, or when the
					// last one finished; any other existing business is reused as loaded.
					if (business == null || business.IsNew || business.state == BusinessModel.State.Finished) {
						IngameController.Instance.CreateBusiness()
							.Done(d => {
								var model = IngameController.Instance.Business;
								// Empty friend request slots are added on both paths before the
								// model is stored and the caller is notified.
								model.AddEmptyFriendRequests();
								this.business = model;
								onSuccess();
							})
							.Conflict(m => {
								onConflict(m);
							});
						return;
					}
				}
				business.AddEmptyFriendRequests();
				this.business = business;
				onSuccess();
			})
			.Conflict(m => {
				onConflict(m);
			})
			.AddTo(this);
	}

	private void UpdateView()
	{
		endBusinessMessage.SetActive(false);
		recallButton.gameObject.SetActive(false);
		startingButton.gameObject.SetActive(true);
		GenerateItems();
		SetStartingButton();
		SetLabels();
	}

	private void GenerateItems()
	{
		// Removes the loading spinner placed by Initialize, along with any earlier items.
		Util.DeleteAllChildren(loadingIconPos.transform);
		Util.DeleteAllChildren(grid.transform);

		int index = 0;
		foreach (var r in business.businessRequests) {
			var item = InstantiateItem(index, itemPrefab, r);
			item.onTapped = OnRequestItemClicked;
			index++;
		}
		// Friend items continue the same index after the business's own requests, so names stay
		// unique. For example, three own requests put the first friend item at index 3.
		foreach (var r in business.friendBusinessRequests) {
			var item = InstantiateItem(index, friendItemPrefab, r);
			item.onTapped = OnFriendRequestItemClicked;
			index++;
		}
		grid.Reposition();
	}

	private BusinessRequestItem InstantiateItem(int index, Prefab prefab, BusinessRequestModel request)
	{
		var item = Util.InstantiateTo<BusinessRequestItem>(grid.gameObject, prefab);
		// The suffix is four digits; for example, index 7 appends _0007.
		item.gameObject.name += "_" + index.ToString("D4");
		// Items draw one depth level above this view.
		item.Initialize(business, request, BaseDepth + 1);
		item.onClear = OnRequestClearButton;
		return item;
	}

	private void SetStartingButton()
	{
		if (business.IsDispatchable) {
			startingButton.isEnabled = true;
			disableRemainCount.SetActive(false);
		} else {
			startingButton.isEnabled = false;
			disableRemainCount.SetActive(true);
		}
	}

	private void SetLabels()
	{
		// Each assigned avatar counts for ten percent; for example, 3 avatars show 30%.
		rideRateLabel.text = (business.AssignedAvatars.Count * 10) + "%";
		SetRewardLabels(business.Rewards);
		remainCountLabel.text = business.RemainStartCount.ToString();
	}

	private void SetRewardLabels(BusinessModel.Point point)
	{
		rewardPointLabel.text = point.avgBusinessPoint.ToString();
		rewardRankPointLabel.text = point.avgRankPoint.ToString();
		rewardExpLabel.text = point.avgExpPoint.ToString();
		rewardMoneyLabel.text = point.avgMoney.ToString();
		// The trend bonus shown is the event's total for the average business point.
		rewardTrendBonusLabel.text = EvtBusiness.Current.GetTotalKingTrend(point.avgBusinessPoint).ToString();
	}

	private void ShowReward()
	{
		if (businessRewardView == null) {
			businessRewardView = UIManager.Instance.GenerateUI<BusinessRewardView>("BusinessRewardView");
		}
		navigation.BaseUI.AddChild(businessRewardView, true);
		navigation.PushUI(businessRewardView, true);
		businessRewardView.Initialize();
	}

	private void OnRequestItemClicked(BusinessRequestModel r)
	{
		appointmentWindow = UIManager.Instance.PresentUI<BusinessAppointmentWindow>("BusinessAppointmentWindow", null);
		appointmentWindow.Initialize(business, r);
		appointmentWindow.ActAppointment = OnAppointment;
		appointmentWindow.ActChangeRequest = OnChangeRequest;
	}

	private void OnFriendRequestItemClicked(BusinessRequestModel r)
	{
		// The chosen slot's display number is recorded on the model before any window opens, and
		// the dispatcher's completion resets it to 0.
		business.SelectingRequestDisplayNumber = r.displayNumber;
		if (r.Avatar == null) {
			var window = UIManager.Instance.PresentUI<FriendDispatcherWindow>("FriendDispatcherWindow", null);
			window.Initialize(() => {
				business.SelectingRequestDisplayNumber = 0;
				// The view then uses whatever business the controller now holds.
				business = IngameController.Instance.Business;
				UpdateView();
			});
		} else {
			// A slot that already has an avatar opens the same appointment window as an own
			// request.
			OnRequestItemClicked(r);
		}
	}

	private void OnRequestClearButton(BusinessRequestModel r)
	{
		// The UI is locked for the server call and unlocked on both outcomes.
		UIManager.Instance.Lock(UIManager.LockType.Normal);
		r.Unassign(business).Done(_ => {
			UIManager.Instance.Unlock();
			// The avatar id is read from r before ResetBusinessRequest runs on it. The avatar is
			// removed from both the model's assigned list and the manager.
			business.AssignedAvatars.RemoveAll(aa => aa.id.Value == r.Avatar.id.Value);
			BusinessManager.Instance.UnassignAvatar(r.Avatar.id.GetValueOrDefault(), 0f);
			business.ResetBusinessRequest(r);
			UpdateView();
		}).Conflict(message => {
			UIManager.Instance.Unlock();
			ConfirmWindow.GenerateOK(message, null);
		}).AddTo(this);
	}

	private void GainBusinessReward(BusinessModel.Point point)
	{
		if (point.avgMoney > 0) {
			// Money is added to the local user right away, together with a homing money icon.
			Game.User.Money += point.avgMoney;
			IconLauncher.Instance.CreateHomingMoneyIcon(Vector3.zero, point.avgMoney);
		}
		if (point.avgRankPoint > 0) {
			IngameController.Instance.AddRankPoint(point.avgRankPoint, Vector3.zero, IconLauncher.Type.Homing);
		}
		if (point.avgExpPoint > 0) {
			IngameController.Instance.AddExp(point.avgExpPoint, Vector3.zero, IconLauncher.Type.Homing);
		}
		if (point.avgBusinessPoint > 0) {
			// The value is the point plus its trend bonus, rounded up: 12 plus 3.4 gives 15.4,
			// which becomes 16. Here only the icon uses this value.
			var addPoint = (int)Math.Ceiling((decimal)point.avgBusinessPoint + (decimal)EvtBusiness.Current.GetTotalKingTrend(point.avgBusinessPoint));
			IconLauncher.Instance.CreateHomingBusinessPointIcon(Vector3.zero, addPoint);
		}
	}

	public void OnShowRewardButton()
	{
		ShowReward();
	}

	public void OnBannerTap()
	{
		var evt = EvtBusiness.Current;
		Application.OpenURL(evt.webUrl);
	}

	public void OnStartButtonClick()
	{
		// Screen input is locked transparently while the start request runs.
		IngameController.Instance.StartBusiness().WithLock(UIManager.LockType.Transparent).Done(_ => {
			var model = IngameController.Instance.Business;
			// On success the model is saved to storage before rewards are granted and the onStart
			// callback runs.
			BusinessStorage.Update(model);
			GainBusinessReward(model.Rewards);
			if (onStart != null) {
				onStart();
			}
			BusinessManager.Instance.SlideOutSummaryPanel();
			navigation.BaseUI.Close();
		}).Conflict(message => {
			ShowMessageAndClose(message);
		}).AddTo(this);
	}

	public void OnRecallButtonClick()
	{
		OpenReturnTrainDialogByMoney(business);
	}

	public void OnTrendButtonTap()
	{
		TutorialManager.Instance.Insert(SupplementalTutorialModel.Categories.BusinessKingTrend, () => {
			var view = UIManager.Instance.GenerateUI<KingTrendView>();
			navigation.BaseUI.AddChild(view, true);
			navigation.PushUI(view, true);
			view.Initialize(EvtBusiness.Current.kingTrends);
		}, true);
	}

	private void OnAppointment()
	{
		UpdateView();
	}

	private void OnChangeRequest(BusinessRequestModel requestModel)
	{
		business.ResetBusinessRequest(requestModel);
		UpdateView();
	}

	private void OpenReturnTrainDialogByMoney(BusinessModel business)
	{
		// Once a money dialog exists for this view, later taps return without opening another.
		if(moneyDialog != null) { return; }
		var money = EvtBusiness.Current.setting.moneyForActivate;
		moneyDialog = ButlerUseMoneyWindow.GenerateYesNo(money, Localization.Get("BusinessView.ReturnTrain.Message"));
		moneyDialog.onOK = md => {
			// With enough money the business activates with money; otherwise the player is passed
			// to the crystal dialog instead.
			if (Game.User.IsEnoughMoney(money)) {
				business.ActivateWithMoney().WithLock(UIManager.LockType.Transparent).Done(_ => {
					IconLauncher.Instance.CreateFallMoneyIcon(Vector3.zero, -money, null);
					// The local balance drops only after the server accepts, with a falling icon
					// showing the negative amount.
					Game.User.Money -= money;
					onRecall();
					BusinessManager.Instance.RefreshBusiness();
					navigation.BaseUI.Close();
				}).Conflict(message => {
					ConfirmWindow.GenerateOK(message, null);
					navigation.BaseUI.Close();
				});
			}
			else {
				OpenReturnTrainByCrystal(business);
			}
		};
	}

	private void OpenReturnTrainByCrystal(BusinessModel business)
	{
		if(butlerCrystalWindow != null) { return; }
		var crystal = EvtBusiness.Current.setting.crystalForActivate;
		butlerCrystalWindow = ButlerUseCrystalWindow.GenerateYesNo(crystal, Localization.Get("BusinessView.ReturnTrain.ByCrystal.Message"));
		// The window hands in applyMethod, which is called with the crystal cost only after the
		// server accepts.
		butlerCrystalWindow.onUseCrystal = applyMethod => {
			business.ActivateWithCrystal().WithLock(UIManager.LockType.Transparent).Done(_ => {
				applyMethod(crystal, Vector3.zero);
				onRecall();
				BusinessManager.Instance.RefreshBusiness();
				navigation.BaseUI.Close();
			}).Conflict(message => {
				ConfirmWindow.GenerateOK(message, null);
				butlerCrystalWindow.Close();
				navigation.BaseUI.Close();
			});
		};
	}
}
