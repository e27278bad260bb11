/*
 * Lists a business's requests, own ones first and then friend ones, each built from its own
 * prefab. A header shows the event period, the banner and the player's family name. Tapping an
 * item opens an appointment window for that request. When that window reports an appointment,
 * onCompleted fires and the hosting navigation UI is closed.
 */
using System;
using UnityEngine;

public class BusinessFriendDispatcherView : BaseUI
{
	[SerializeField] Prefab itemPrefab = default;
	[SerializeField] Prefab friendItemPrefab = default;
	[SerializeField] GameObject loadingIconPos = default;
	[SerializeField] UIGrid grid = default;
	[SerializeField] BannerLoader bannerLoader = default;

	[SerializeField] UILabel periodLabel = default;
	[SerializeField] UILabel friendUserNameLabel = default;

	private BusinessRewardView businessRewardView;
	private CollaboratorAvatarListView collaboratorAvatarListView;

	private BusinessModel business;

	public void Initialize(UserProfileModel player, BusinessModel business)
	{
		var current = EvtBusiness.Current;
		// With no current event, the period label and banner keep whatever they showed before.
		if(current != null)
		{
			periodLabel.text = Localization.Format("BusinessView.Period", current.startAt.ToString("M/d H:mm"), current.endAt.ToString("M/d H:mm"));
			bannerLoader.LoadImage(current.bannerPath);
		}

		this.business = business;
		GenerateItems(player);
	}

	private void GenerateItems(UserProfileModel player)
	{
		Util.DeleteAllChildren(loadingIconPos.transform);

		Util.DeleteAllChildren(grid.transform);

		friendUserNameLabel.text = UserDecorator.FamilyName(player);

		// One counter runs across both loops, so friend items continue the numbering. For example,
		// two own requests become item000 and item001, and the first friend item is item002.
		int i = 0;
		foreach (var rm in business.businessRequests)
		{
			var item = InstantiateItem(i, itemPrefab, rm);
			item.onTapped = OnRequestItemClicked;
			i++;
		}

		foreach (var rm in business.friendBusinessRequests)
		{
			var item = InstantiateItem(i, friendItemPrefab, rm);
			item.onTapped = OnRequestItemClicked;
			i++;
		}

		grid.Reposition();
	}

	private BusinessRequestItem InstantiateItem(int index, Prefab prefab, BusinessRequestModel rm)
	{
		var item = Util.InstantiateTo<BusinessRequestItem>(grid.gameObject, prefab);
		item.gameObject.name = string.Format("item{0:000}", index);
		item.Initialize(business, rm, BaseDepth + 1);
		return item;
	}

	private void OnRequestItemClicked(BusinessRequestModel rm)
	{
		BusinessAppointmentWindow appointmentWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<BusinessAppointmentWindow>("BusinessAppointmentWindow");
		// The window gets the business model held by IngameController, not the one stored in this
		// view.
		appointmentWindow.Initialize(IngameController.Instance.Business, rm);
		appointmentWindow.ActAppointment = OnComplete;
	}

	public Action onCompleted;

	public void OnBannerTap()
	{
		var current = EvtBusiness.Current;
		Application.OpenURL(current.webUrl);
	}

	/// <summary>
	/// Callers are notified before the navigation UI closes. Without a navigation, only the
	/// callback runs.
	/// </summary>
	private void OnComplete()
	{
		onCompleted?.Invoke();
		if (navigation != null && navigation.BaseUI != null)
		{
			navigation.BaseUI.Close();
		}
	}
}
