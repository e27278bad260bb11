/*
 * Lets the player pick one couple from a scrolling list and reports it through onDecide.
 * Initialize only stores the title and the list. The rows are built in OnAppear, after WillAppear
 * has placed a loading icon under loadingIcon. UpdateView clears that icon and the old rows before
 * GenerateItem creates new ones. The first row is selected by default, and TapItem moves the
 * highlight to whichever row was tapped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MarriedCoupleSelectWindow : WindowUI {
	[SerializeField] UILabel titleNameLabel;
	[SerializeField] GameObject itemPrefab;
	[SerializeField] UIGrid grid;
	[SerializeField] UIScrollView scrollView;
	[SerializeField] GameObject loadingIcon;
	List<AvatarCouple> avatarCouples = new List<AvatarCouple>();
	AvatarCouple selectedCouple;
	private List<MarriedCoupleSelectItem> itemList = new List<MarriedCoupleSelectItem>();

	public Action<AvatarCouple> onDecide;

	public void Initialize(string title, List<AvatarCouple> couples) {
		this.titleNameLabel.text = title;
		this.avatarCouples = couples;
	}

	private void UpdateView() {
		Util.DeleteAllChildren(this.loadingIcon.transform);

		Util.DeleteAllChildren(this.grid.transform);

		this.GenerateItem();
	}

	public void OnDecideButton() {
		// With an empty couple list nothing gets selected, so the button does nothing and the
		// window stays open.
		if (this.selectedCouple == null)
			return;
		if (this.onDecide != null)
			this.onDecide(this.selectedCouple);
		this.Close();
	}

	protected override void WillAppear() {
		LoadingIcon.InstantiateTo(this.loadingIcon, false, LoadingIcon.Type.Default);
	}

	protected override void OnAppear() {
		this.UpdateView();

		base.OnAppear();
	}

	protected virtual void GenerateItem() {
		this.itemList.Clear();

		this.selectedCouple = null;

		for (int index = 0; index < this.avatarCouples.Count; index++) {
			AvatarCouple couple = this.avatarCouples[index];
			MarriedCoupleSelectItem item = Util.InstantiateTo<MarriedCoupleSelectItem>(this.grid.gameObject, this.itemPrefab);
			// The four-digit prefix keeps names in list order when sorted as text; for example,
			// index 7 becomes 0007_ followed by the prefab's name.
			item.gameObject.name = index.ToString("D4") + "_" + item.gameObject.name;
			item.Initialize(avatarCouples[index]);
			item.onTap = TapItem;
			if (index == 0) {
				item.IsSelect = true;
				selectedCouple = couple;
			}
			this.itemList.Add(item);
		}

		this.grid.Reposition();
		this.scrollView.ResetPosition();
	}

	private void TapItem(MarriedCoupleSelectItem item) {
		this.selectedCouple = item.AvatarCouple;

		foreach (MarriedCoupleSelectItem i in this.itemList)
			i.IsSelect = i.AvatarCouple == this.selectedCouple;
	}
}
