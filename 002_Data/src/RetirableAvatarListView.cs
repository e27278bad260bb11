/*
 * Builds one RetirableAvatarItem per avatar in a grid and runs the retirement flow from there.
 * Tapping a row pushes an AvatarWidgetView over the same collection. Its decide button opens a
 * RetireConfirmWindow. That window's two choices start either a SequenceRetire or a
 * SequenceRetireHead for the chosen avatar, and the navigation's base UI Close is handed to the
 * sequence manager. selectedAvatar carries the choice from the decide step to the retire
 * callbacks.
 */
using System;
using System.Linq;
using UnityEngine;

public class RetirableAvatarListView : BaseUI
{

	[SerializeField]
	GameObject avatarItemPrefab;

	[SerializeField]
	UIGrid grid;

	AvatarModel selectedAvatar;
	AvatarCollection avatars;
	RetireConfirmWindow retireConfirmWindow;

	public void Initialize(AvatarCollection avatars)
	{
		this.avatars = avatars;

		UpdateView();
	}

	void UpdateView()
	{
		// Old rows are removed first so a rebuild does not duplicate them.
		Util.DeleteAllChildren(grid.transform);

		foreach (var i in avatars)
		{
			var item = Util.InstantiateTo<RetirableAvatarItem>(grid.gameObject, avatarItemPrefab);

			item.Initialize(i);

			item.onSelect = OnSelect;
		}

		grid.repositionNow = true;
	}

	void OnSelect(AvatarModel avatar)
	{
		// IndexOf makes the widget open on the tapped avatar within the full collection.
		var widget = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarWidgetView>()
				  .Initialize(avatars, avatars.IndexOf(avatar), Localization.Get("RetirableAvatarListView.DetailButton"), OnDecide);

		navigation.BaseUI.AddChild(widget);
		navigation.PushUI(widget);
	}

	void OnDecide(AvatarModel avatar)
	{
		// Kept in a field because the confirm window's callbacks pass only the window, not the
		// avatar.
		selectedAvatar = avatar;

		retireConfirmWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<RetireConfirmWindow>();
		retireConfirmWindow.ReceiveSettings(selectedAvatar);
		retireConfirmWindow.onRetire = OnRetire;
		retireConfirmWindow.onRetireHead = OnRetireHead;
	}

	void OnRetire(RetireConfirmWindow window)
	{
		window.Close();
		
		var seqRetire = SingletonBehaviour<SequenceManager>.Instance.Interrupt<SequenceRetire>();
		seqRetire.SetParameters(selectedAvatar);

		SingletonBehaviour<SequenceManager>.Instance.InterruptSequence(navigation.BaseUI.Close);
	}

	void OnRetireHead(RetireConfirmWindow window)
	{
		window.Close();
		
		var seqRetireHead = SingletonBehaviour<SequenceManager>.Instance.Interrupt<SequenceRetireHead>();
		// The head retirement also receives a list copy of all proposals and the navigation
		// itself.
		seqRetireHead.SetParameters(selectedAvatar, Game.User.Proposals.ToList(), navigation);
		SingletonBehaviour<SequenceManager>.Instance.InterruptSequence(navigation.BaseUI.Close);
	}
		
}
