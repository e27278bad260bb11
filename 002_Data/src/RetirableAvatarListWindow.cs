/*
 * Creates and roots its RetirableAvatarListView on the first Initialize only; later calls keep the
 * first avatar list.
 */
using UnityEngine;

public class RetirableAvatarListWindow : WindowUI
{
	RetirableAvatarListView view;

	public void Initialize(AvatarCollection avatars)
	{
		if (view == null) {
			view = SingletonBehaviour<UIManager>.Instance.GenerateUI<RetirableAvatarListView>("RetirableAvatarListView");

			view.Initialize(avatars);

			SetRootUI(view);
		}
	}
}
