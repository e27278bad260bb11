/*
 * Shows a scrolling list of announcement items, taken either from a list handed in or, when none
 * was given, from an API request made in Start. Initialize must run before Start so that the
 * filter, the labels and any supplied list are in place. Render orders the models by priority,
 * shuffling each priority group, and keeps only event entries for the Event filter. It then shows
 * the "nothing" label or builds items, which BuildItems instantiates and Reposition stacks
 * downward by each item's height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

public class AnnouncementView : BaseUI
{
	/// <summary>
	/// Local-space gap added below every item when Reposition stacks them.
	/// </summary>
	const int ItemInterval = 10;

	public enum DisplayFilter
	{
		Event,
		None
	}

	DisplayFilter filter;
	/// <summary>
	/// Stays null unless Initialize was given a list; Start treats null as the signal to fetch from
	/// the API.
	/// </summary>
	List<AnnouncementModel> announcements = null;

	[SerializeField] GameObject itemPrefab = null;
	[SerializeField] UILabel titlLabel = null;
	[SerializeField] UIButton backButton = null;
	[SerializeField] UIScrollView scrollView = null;
	[SerializeField] GameObject itemPosition = null;
	[SerializeField] GameObject loadIconPos = null;
	[SerializeField] UILabel nothingLabel = null;

	List<AnnouncementItem> announceItems = new List<AnnouncementItem> ();

	public void Initialize (DisplayFilter filter = DisplayFilter.None, List<AnnouncementModel> annoucements = null)
	{
		// ラベルは表示切り替える前は非表示にする。
		nothingLabel.gameObject.SetActive (false);

		this.filter = filter;
		this.announcements = annoucements;

		string titleText = "AnnouncementView.TitleLabel";
		string nothingText = "AnnouncementView.NothingLabel";

		// Only the Event filter swaps in the event board localization keys; None keeps the default
		// title and empty-list text.
		if (this.filter == DisplayFilter.Event) {
			titleText = "EventBoard.Title";
			nothingText = "EventBoard.NoEvent";
		}

		titlLabel.text = Localization.Get (titleText);
		nothingLabel.text = Localization.Get (nothingText);
	}

	void Start ()
	{
		// A view that is the navigation root has nothing to go back to, so its back button is
		// hidden.
		if (this.navigation.RootUI == this) {
			backButton.gameObject.SetActive (false);
		}

		// 直接アナウンスが渡ってきてない場合にはApiを叩いて取得する。
		if (this.announcements == null) {
			// A loading icon is shown under loadIconPos only while the request is pending.
			LoadingIcon.InstantiateTo (loadIconPos, false, LoadingIcon.Type.Default);
			Api
				.AnnouncementApi
				.Index ()
				.Done (models => {
					// The loading icon is removed before rendering so it never overlaps the built
					// items.
					Util.DeleteAllChildren (loadIconPos.transform);
					this.Render (models.ToList ());
				})
				.AddTo (this);
		} else {
			this.Render (announcements);
		}
	}

	/// <summary>
	/// Sorts the list in place by descending priority, then rebuilds it group by group, shuffling
	/// each run of equal priorities. Example: priorities 5,5,3,1 emit group (0,2) shuffled at index
	/// 2, group (2,1) at index 3, and the last group (3,1) after the loop, giving both 5s in random
	/// order, then 3, then 1. Reads element 0, so the list must not be empty; Render checks that
	/// first.
	/// </summary>
	List<AnnouncementModel> SortRandomAnnouncement (List<AnnouncementModel> announcements)
	{
		// 優先度で表示順を変えた Priorityが大きい優先表示
		announcements.Sort ((AnnouncementModel l, AnnouncementModel r) => {
			return r.priority - l.priority;
		});

		var sortAnnouncements = new List<AnnouncementModel> ();

		int start = 0;
		int count = 0;

		int prevPriority = announcements [0].priority;

		var SortPriority = new Func<int, int, IOrderedEnumerable<AnnouncementModel>>(
			(int s, int e) => {
			var rand = new System.Random ();
			return announcements.GetRange (s, e)
				.OrderBy (a => rand.Next ());
		});
		for (int index = 0; index < announcements.Count; index++) {
			if (prevPriority == announcements [index].priority) {
				continue;
			}
			prevPriority = announcements [index].priority;
			count = index - start;
			// When start + index is at most 1, which only happens for a single-item first group
			// found at index 1, the group is copied in its sorted order without shuffling.
			if (start + index <= 1) {
				sortAnnouncements.AddRange (announcements.GetRange (start, count));
			} else {
				sortAnnouncements.AddRange (SortPriority (start, count));
			}
			start = index;
		}

		// The last group never meets a priority change inside the loop, so it is added here.
		count = announcements.Count - start;
		sortAnnouncements.AddRange (SortPriority (start, count));

		return sortAnnouncements;
	}

	/// <summary>
	/// 情報表示の初期化を行う
	/// </summary>
	void Render (List<AnnouncementModel> announcements)
	{
		// An empty list skips sorting entirely, which SortRandomAnnouncement needs because it
		// reads the first element.
		if (announcements.Count > 0) {
			// ランダムに情報を表示するため、情報の並びをランダムにする
			var randAnnouncements = SortRandomAnnouncement (announcements);
			// The filter runs after shuffling, so an Event view can end up with no items, in which
			// case the "nothing" label is shown.
			if (this.filter == DisplayFilter.Event) {
				randAnnouncements = randAnnouncements.FindAll (m => m.eventFlg);
			}
			if (randAnnouncements.Count == 0) {
				nothingLabel.gameObject.SetActive (true);
			}
			BuildItems (randAnnouncements);
		} else {
			nothingLabel.gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// 項目を初期化する
	/// </summary>
	void BuildItems (List<AnnouncementModel> announcements)
	{
		int index = 0;

		foreach (var model in announcements) {
			var item = Util.InstantiateTo<AnnouncementItem> (itemPosition, itemPrefab);
			// Only the first item receives true as its second argument.
			item.Initialize (model, index == 0);
			this.announceItems.Add (item);

			index++;
		}

		this.Reposition ();
	}

	/// <summary>
	/// アイテムの位置調整を行う。
	/// </summary>
	void Reposition ()
	{
		// Each item's top sits at minus the summed heights and gaps above it; heights 100 and 80
		// place items at 0, -110 and -200.
		var accHeight = 0;

		foreach (var item in this.announceItems) {
			item.transform.localPosition = new Vector3 (
				0f,
				-accHeight,
				0f
			);

			accHeight += item.Height + ItemInterval;
		}

		// Resets the scroll view after the items move so it reflects the new content.
		this.scrollView.ResetPosition ();
	}

	public void OnBackButtonClicked ()
	{
        if(navigation != null)
        {
            navigation.Back();
        }
	}
}
