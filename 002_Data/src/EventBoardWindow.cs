/*
 * Builds an AnnouncementView filtered to events on first Start and makes it this window's root UI.
 */
using UnityEngine;

public class EventBoardWindow : WindowUI
{
	private AnnouncementView view;

	private void Start()
	{
		if (this.view == null)
		{
			this.view = SingletonBehaviour<UIManager>.Instance.GenerateUI<AnnouncementView>("AnnouncementView");
			this.view.Initialize(AnnouncementView.DisplayFilter.Event, null);
			this.SetRootUI(this.view);
		}
	}
}
