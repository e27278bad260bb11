/*
 * Window that hosts an AnnouncementView as its root, passing along a list stored by Initialize; a
 * null list makes the view fetch announcements itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnnouncementWindow : WindowUI
{
	List<AnnouncementModel> announcements;

	/// <summary>
	/// Returns this so the call can be chained after creating the window.
	/// </summary>
	public AnnouncementWindow Initialize (List<AnnouncementModel> announcements) {
		this.announcements = announcements;
        return this;
	}

	void Start ()
	{
		var view = SingletonBehaviour<UIManager>.Instance.GenerateUI<AnnouncementView> ();
		// Start runs after Initialize, so the stored list is already set when the view receives
		// it.
		view.Initialize (AnnouncementView.DisplayFilter.None, this.announcements);
        SetRootUI(view);
	}
}
