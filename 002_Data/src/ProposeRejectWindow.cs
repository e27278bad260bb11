/*
 * Confirmation dialog for rejecting a proposal with an optional reason picked from a pull-down.
 * Start fills the list with a localized "none" entry plus each selectable reject message from
 * master data. Update blocks closing while a popup list is open, and OK closes the window and
 * passes the selected entry's data to onReject.
 */
using System;
using UnityEngine;
using Modl = Model;

public class ProposeRejectWindow : ConfirmWindow {

	[SerializeField] UIPopupList popupList;
	[SerializeField] UIPanel popupListPanel;
	[SerializeField] GameObject closeLockObject;

	/// <summary>
	/// Remembers whether the close lock is shown, so closeLockObject is toggled only when the popup
	/// state changes rather than every frame.
	/// </summary>
	bool isOpenPopupList;

	public Action<int?> onReject;

	void Start() {
		SetPulldownComment();
		// One depth above the main panel so the opened list draws over the window.
		popupListPanel.depth = MainPanel.depth + 1;
		closeLockObject.SetActive(false);
	}

	void Update() {
		if (UIPopupList.isOpen) {
			DisableToClose();
		} else {
			EnableToClose();
		}
	}

	void SetPulldownComment() {
		popupList.AddItem(Localization.Get("ProposeRejectWindow.PullDown.Message.None"));
		popupList.Set(Localization.Get("ProposeRejectWindow.PullDown.Message.None"));
		var rejectMessageList = Game.Mst.ProposalRejectMessages.FindAll(m => m.IsSelectable);
		foreach (Modl.MstProposalRejectMessage reject in rejectMessageList) {
			popupList.AddItem(reject.Message, reject.Id);
		}
	}

	void DisableToClose() {
		if (isOpenPopupList) {
			return;
		}
		isOpenPopupList = true;
		closeLockObject.SetActive(true);
	}

	void EnableToClose() {
		if (!isOpenPopupList) {
			return;
		}
		isOpenPopupList = false;
		closeLockObject.SetActive(false);
	}

	public override void OnOKButtonClicked() {
		Close();
		if (onReject != null) {
			int? rejectMessageId = (int?)popupList.data;
			onReject(rejectMessageId);
		}
	}
}
