/*
 * Lists friends' business requests that the player can join. Initialize fetches the current list,
 * and when it is empty it asks for a shuffled new set at once. Both paths end in UpdateView, which
 * rebuilds the grid or shows the empty label. Choosing a row fetches that business's data and
 * opens a BusinessWindow. When that window completes, onComplete runs and the navigation's base UI
 * is closed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FriendDispatcherView : BaseUI
{
	[SerializeField] private Prefab itemPrefab;
	[SerializeField] private UIGrid grid;
	[SerializeField] private UIScrollView scrollView;
	[SerializeField] private GameObject loadingIconPos;
	[SerializeField] private UILabel nothingDispatcherLabel;
	private List<BusinessFriendDispatcherModel> dispatcherList = new List<BusinessFriendDispatcherModel>();
	private BusinessWindow dispatcherWindow;
	public Action onComplete;

	public void Initialize()
	{
		nothingDispatcherLabel.gameObject.SetActive(false);
		LoadingIcon.InstantiateTo(loadingIconPos, false);
		BusinessFriendDispatcherModel.Index().Done(dispatchers =>
		{
			Util.DeleteAllChildren(loadingIconPos.transform);
			// An empty list triggers a shuffle, which requests a new set.
			if (dispatchers.Count <= 0)
			{
				OnShuffle();
			}
			else
			{
				Util.DeleteAllChildren(loadingIconPos.transform);
				dispatcherList = dispatchers;
				UpdateView();
			}
		}).AddTo(this);
	}

	public void OnShuffle()
	{
		nothingDispatcherLabel.gameObject.SetActive(false);
		LoadingIcon.InstantiateTo(loadingIconPos, false);
		// A conflict clears the grid and shows the server's message in the empty label in place of
		// a list.
		BusinessFriendDispatcherModel.Shuffle().WithLock().Conflict(message =>
		{
			Util.DeleteAllChildren(loadingIconPos.transform);
			Util.DeleteAllChildren(grid.transform);
			nothingDispatcherLabel.gameObject.SetActive(true);
			nothingDispatcherLabel.text = message;
		}).Done(dispatchers =>
		{
			SetupDispatcherModelList(dispatchers);
		}).AddTo(this);
	}

	private void SetupDispatcherModelList(List<BusinessFriendDispatcherModel> dispatchers)
	{
		Util.DeleteAllChildren(loadingIconPos.transform);
		dispatcherList = dispatchers;
		UpdateView();
	}

	private void UpdateView()
	{
		Util.DeleteAllChildren(grid.transform);

		// The empty label is shown only when the list has no entries.
		nothingDispatcherLabel.gameObject.SetActive(dispatcherList.Count <= 0);
		for (var i = 0; i < dispatcherList.Count; ++i)
		{
			var item = Util.InstantiateTo<FriendDispatcherListItem>(grid.gameObject, itemPrefab);
			item.Initialize(dispatcherList[i]);
			item.onSelectRequest = SelectRequest;
		}

		grid.Reposition();
		scrollView.ResetPosition();
	}

	private void SelectRequest(BusinessFriendDispatcherModel dispatcherModel)
	{
		// A further selection is ignored while a window from an earlier selection is still held.
		if (dispatcherWindow == null)
		{
			BusinessModel.FriendDispatchers(dispatcherModel.businessRequest.businessId).WithLock().Done(m =>
			{
				dispatcherWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<BusinessWindow>();
				dispatcherWindow.InitializeFriendDispatcher(dispatcherModel.UserProfile, m, () =>
				{
					if (onComplete != null) { onComplete(); }
					if (navigation != null && navigation.BaseUI != null) navigation.BaseUI.Close();
				});
			}).Conflict(message =>
			{
				// After the player confirms the message, the list is fetched again and redrawn.
				var window = AvatarConfirmWindow.GenerateOKAsButler(message);
				window.onOK = (c) =>
				{
					BusinessFriendDispatcherModel.Index().WithLock().Done(dispatchers =>
					{
						Util.DeleteAllChildren(loadingIconPos.transform);
						dispatcherList = dispatchers;
						UpdateView();
					});
				};
			}).AddTo(this);
		}
	}
}
