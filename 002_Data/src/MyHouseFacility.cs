/*
 * Shows three status icons over the house and opens the avatar list on tap. In the home scene, a
 * coroutine polls once a second. It looks for pending or hesitant received proposals aimed at one
 * of the user's own avatars, and for visible NPC spouse schedules. Outside the tutorial at home, a
 * tap chains supplemental tutorials, each nested in the previous one's callback, before the list
 * opens.
 */
using UnityEngine;
using System.Collections;

public class MyHouseFacility : RankUpFacilityBase {
	[SerializeField] private Icons icons;
	
	public MyHouseFacility() { }

	public override void Start() {
		base.Start();
		if (SceneContext.IsHome) {
			StartCoroutine(ObserveIcon());
		}
	}

	/// <summary>
	/// This loop has no exit, so it runs until Unity stops the coroutine.
	/// </summary>
	private IEnumerator ObserveIcon() {
		while (true) {
			// A proposal counts only if its target avatar id is among the user's avatars.
			bool isOfferExists = IngameController.Instance.User.Proposals.Received.Exists(p => p.IsReceived && p.Pending && IngameController.Instance.User.Avatars.Exists(a => a.id == p.toAvatarId));
			bool isHesitantExists = IngameController.Instance.User.Proposals.Received.Exists(p => p.IsReceived && p.Hesitant && IngameController.Instance.User.Avatars.Exists(a => a.id == p.toAvatarId));
			bool isBringFriendExists = IngameController.Instance.User.NpcSpouseSchedules.Exists(s => s.IsVisible);
			icons.SetMarriageOffer(isOfferExists);
			icons.SetAgony(isHesitantExists);
			icons.SetBringFriend(isBringFriendExists);
			yield return new WaitForSeconds(1f);
		}
	}

	public override void OnTap(bool isHome) {
		base.OnTap(isHome);
		// A watcher outside home gets no window. A non-watcher outside home falls through to the
		// direct list open.
		if (!SceneContext.IsHome && SceneContext.IsWatcher) return;
		if (SingletonBehaviour<TutorialManager>.Instance.InTutorial || !SceneContext.IsHome) {
			OpenAvatarListWindow();
		} else {
			// Each Insert is paired with a condition evaluated when that callback runs: always,
			// fewer than 5 workers, workers at or above bonus house capacity, any unworkers, or a
			// visible spouse schedule.
			SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.MyHouseTap, () => {
				SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.GetAdoptive, () => {
					int houseCapacityWithBonus = IngameController.Instance.User.HouseCapacityWithBonus;
					SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.AvatarInventoryOver, () => {
						SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.AvatarPregnancy, () => {
							SingletonBehaviour<TutorialManager>.Instance.Insert(SupplementalTutorialModel.Categories.BringFriend, () => {
								OpenAvatarListWindow();
							}, IngameController.Instance.User.NpcSpouseSchedules.Exists(s => s.IsVisible));
						}, SingletonBehaviour<AvatarManager>.Instance.Unworkers.Count > 0);
					}, SingletonBehaviour<AvatarManager>.Instance.Workers.Count >= houseCapacityWithBonus);
				}, SingletonBehaviour<AvatarManager>.Instance.Workers.Count < 5);
			}, true);
		}
	}

	private void OpenAvatarListWindow() {
		SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarListWindow>();
	}

	[System.Serializable]
	private class Icons {
		public GameObject marriageOfferIcon;
		public GameObject agonyIcon;
		public GameObject bringFriendIcon;
		
		/// <summary>
		/// SetActive is called only on a change, so the once-a-second poll does not re-toggle icons
		/// that are unchanged.
		/// </summary>
		public void SetMarriageOffer(bool flag) {
			if (marriageOfferIcon.activeSelf != flag) {
				marriageOfferIcon.SetActive(flag);
			}
		}

		public void SetAgony(bool flag) {
			if (agonyIcon.activeSelf != flag) {
				agonyIcon.SetActive(flag);
			}
		}

		public void SetBringFriend(bool flag) {
			if (bringFriendIcon.activeSelf != flag) {
				bringFriendIcon.SetActive(flag);
			}
		}
	}
}
