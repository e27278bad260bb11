/*
 * Shows the requester and helpers of a business request as avatar icons. Initialize picks the
 * title by whether the request belongs to another user, shows a loading icon and asks the model
 * for the helpers. The callback rebuilds the grid and records each avatar in the same order.
 * Tapping an icon opens an avatar widget over the whole list, starting at that icon's position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CollaboratorAvatarListView : BaseUI
{
	private const int OneTimeDisplayList = 6;

	[SerializeField] private UILabel titleLabel;
	[SerializeField] private GameObject loadingIconPos;
	[SerializeField] private Prefab itemPrefab;
	[SerializeField] private UIGrid grid;
	[SerializeField] private UIScrollView scrollView;
	private BusinessRequestModel requestModel;
	private BusinessRequestModel helperRequestModel;
	private List<AvatarModel> avatars = new List<AvatarModel>();

	public void Initialize(BusinessRequestModel rm)
	{
		requestModel = rm;
		titleLabel.text = requestModel.userId != Game.User.Id
			? Localization.Get("CollaboratorAvatarListView.friend.title")
			: Localization.Get("CollaboratorAvatarListView.self.title");

		LoadingIcon.InstantiateTo(loadingIconPos, false);

		rm.Helpers(rm, (request, helpers) =>
		{
			if (AlreadyDestroyed()) return;

			Util.DeleteAllChildren(loadingIconPos.transform);
			Util.DeleteAllChildren(grid.transform);
			// The requester gets index 0 and the helpers follow, so with two helpers the indices
			// are 0, 1 and 2. Each index matches its entry in avatars.
			int index = 0;

			// 依頼者アイコン
			InstantiateItem(index, request);
			avatars.Add(request.Avatar);
			++index;

			foreach (var helper in helpers)
			{
				InstantiateItem(index, helper);
				avatars.Add(helper.Avatar);
				++index;
			}

			grid.Reposition();
			scrollView.ResetPosition();
		});
	}

	private void InstantiateItem(int index, BusinessRequestModel rm)
	{
		var item = Util.InstantiateTo<CollaboratorAvatarListItem>(grid.gameObject, itemPrefab);
		item.Initialize(index, rm, OnAvatarTapped);
	}

	private void InstantiateItem(int index, BusinessRequestHelperModel rhm)
	{
		var item = Util.InstantiateTo<CollaboratorAvatarListItem>(grid.gameObject, itemPrefab);
		item.Initialize(index, rhm, OnAvatarTapped);
	}


	private void OnAvatarTapped(int index)
	{
		var ui = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarWidgetView>();
		ui.InitializeForCollaboratorAvatarList(avatars, index);
		// The widget is parented under the navigation's base UI before it is pushed.
		navigation.BaseUI.AddChild(ui);
		navigation.PushUI(ui);
	}
}
