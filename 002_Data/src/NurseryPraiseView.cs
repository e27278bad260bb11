/*
 * Main praise screen. The left side shows and toggles whether the player accepts praise. The right
 * side switches between the unreceived and received tabs, and each tab's contents load their own
 * pages. praisable is read from the user's sub-status in Initialize and only flipped locally. It
 * is saved to the server in GotoOther before visiting another player, and it is reported out
 * through onSwitchPraisable. A visit starts with choosing an avatar, preceded by a butler warning
 * when workable avatars already fill the house capacity.
 */
using System;
using UniRx;
using UnityEngine;

public class NurseryPraiseView : BaseUI
{
	enum PraiseViewStatus
	{
		Unreceived,
		Received
	}

	[SerializeField] GameObject okIcon;
	[SerializeField] GameObject noIcon;
	[SerializeField] GameObject okBoardIcon;
	[SerializeField] GameObject noBoardIcon;
	[SerializeField] Animator okBoardIconAnimator;
	[SerializeField] Animator noBoardIconAnimator;
	[SerializeField] GameObject praisableCheckIcon;
	[SerializeField] GameObject unreceivedTabActiveObject;
	[SerializeField] GameObject unreceivedTabInactiveObject;
	[SerializeField] GameObject receivedTabActiveObject;
	[SerializeField] GameObject receivedTabInactiveObject;
	[SerializeField] NurseryPraiseUnreceivedContents unreceivedContents;
	[SerializeField] NurseryPraiseReceivedContents receivedContents;

	public Action<bool> onSwitchPraisable;

	/// <summary>
	/// The tab currently shown; Initialize always resets it to Unreceived.
	/// </summary>
	PraiseViewStatus praiseViewStatus;
	bool praisable;


	public void Initialize()
	{
		praiseViewStatus = PraiseViewStatus.Unreceived;

		praisable = Game.User.subStatus.Praisable;
		UpdateView();
	}

	void UpdateView()
	{
		UpdateTab();
		UpdateLeftContents();
		UpdateRightContents();
	}

	void UpdateLeftContents()
	{
		praisableCheckIcon.SetActive(praisable);
		okIcon.SetActive(praisable);
		noIcon.SetActive(!praisable);
		okBoardIcon.SetActive(praisable);
		noBoardIcon.SetActive(!praisable);
		AnimationBoardIcon();
	}

	void AnimationBoardIcon()
	{
		// praisable turns on exactly one board icon, so at most one click trigger fires per call.
		// No trigger fires while this GameObject is inactive.
		if (okBoardIcon.activeSelf) {
			if (!this.gameObject.activeSelf) { return; }
			okBoardIconAnimator.SetTrigger("click");
		}

		if (noBoardIcon.activeSelf) {
			if (!this.gameObject.activeSelf) { return; }
			noBoardIconAnimator.SetTrigger("click");
		}
	}

	void UpdateRightContents()
	{
		switch (praiseViewStatus) {
		case PraiseViewStatus.Unreceived:
			UpdateUnreceivedView();
			break;
		case PraiseViewStatus.Received:
			UpdateReceivedView();
			break;
		}

		// Each tab switch runs Initialize again on that tab's contents; for the unreceived tab
		// this reloads page 1. Only the chosen contents stay active.
		unreceivedContents.gameObject.SetActive(praiseViewStatus == PraiseViewStatus.Unreceived);
		receivedContents.gameObject.SetActive(praiseViewStatus == PraiseViewStatus.Received);
	}

	void UpdateUnreceivedView()
	{
		unreceivedContents.Initialize();
		unreceivedContents.onGotoOtherButtonClicked = OnGotoOther;

		UpdatePager(false);
	}

	void UpdateReceivedView()
	{
		receivedContents.Initialize();
		receivedContents.onGotoOtherButtonClicked = OnGotoOther;

		UpdatePager(true);
	}

	void UpdatePager(bool received)
	{
		// Only the pager of the tab being shown is enabled.
		unreceivedContents.SwitchPager(!received);
		receivedContents.SwitchPager(received);
	}

	void UpdateTab()
	{
		unreceivedTabActiveObject.SetActive (praiseViewStatus == PraiseViewStatus.Unreceived);
		unreceivedTabInactiveObject.SetActive (praiseViewStatus != PraiseViewStatus.Unreceived);

		receivedTabActiveObject.SetActive (praiseViewStatus == PraiseViewStatus.Received);
		receivedTabInactiveObject.SetActive (praiseViewStatus != PraiseViewStatus.Received);
	}

	/// <summary>
	///ボタン
	/// </summary>
	public void OnSwitchPraisable()
	{
		// Only local state and the icons change here. The server gets the value in GotoOther or
		// when NurseryPraiseWindow closes.
		praisable = !praisable;
		UpdateLeftContents();

		if (onSwitchPraisable != null) {
			onSwitchPraisable(praisable);
		}
	}

	public void OnUnReceivedTabClicked()
	{
		praiseViewStatus = PraiseViewStatus.Unreceived;
		UpdateTab();
		UpdateRightContents();
	}

	public void OnReceivedTabClicked()
	{
		praiseViewStatus = PraiseViewStatus.Received;
		UpdateTab();
		UpdateRightContents();
	}

	void OnGotoOther(int playerId)
	{
		var houseCapacity   = Game.User.HouseCapacityWithBonus;
		var avatars = Game.User.Avatars.FindAll(a => a.Workable);
		var avatarCount  = avatars.Count;
		// Blocks when the count of workable avatars reaches or exceeds the capacity with bonus.
		// With capacity 10, 10 workable avatars show the butler warning first, while 9 go straight
		// to avatar selection; both paths end in the same selection.
		var block = houseCapacity <= avatarCount;
		if (block) {
			ButlerMessage(() => {
				SingletonBehaviour<AvatarManager>.Instance.SelectAvatarForOtherTerritory((avatar) => GotoOther(avatar, playerId));
			});
		} else {
			SingletonBehaviour<AvatarManager>.Instance.SelectAvatarForOtherTerritory((avatar) => GotoOther(avatar, playerId));
		}
  }

	void ButlerMessage(Action onDisappeared)
	{
		ButlerMessagePopup.Generate(Localization.Get("ButlerMessagePopup.MyHouseInventoryMax"), () => {
			if (onDisappeared != null) {
				onDisappeared();
			}
		});
	}

	void GotoOther(AvatarModel avatar, int toPlayerId)
	{
		// The praise setting is saved before the view closes and the visit starts. On a conflict
		// the view stays open and shows the message in an OK dialog.
		Game.User.subStatus.PraisableUpdate(praisable)
			.WithLock(UIManager.LockType.Transparent)
			.Done(_ => {
						Close();
						IngameController.Instance.VisitFriend(avatar, toPlayerId);
				})
			.Conflict(msg => ConfirmWindow.GenerateOK(msg))
			.AddTo(this);
	}
}
