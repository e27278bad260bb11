/*
 * Window around OwnerInfoView that turns its visit button into navigation: back home for the
 * current user, otherwise a visit to that player.
 */
using System;
using UnityEngine;

public class OwnerInfoWindow : WindowUI
{

    [SerializeField]
    private OwnerInfoView view;

    public void Initialize(UserProfileModel owner)
    {
        view.Initialize(owner);
        view.onVisitToButtonClick = OnVisitToButtonClick;
    }

    public void OnVisitToButtonClick(int playerId)
    {
        // Example: capacity 6 with 6 workable avatars counts as full, so the butler message shows
        // first and the visit starts after the popup closes.
        var capacity = Game.User.HouseCapacityWithBonus;
        var count = Game.User.Avatars.FindAll(a => a.Workable).Count;

        var inMyHouse = Game.User.Id == playerId;
        var SeemsInvalidTime = capacity <= count;

        if (inMyHouse) {
            IngameController.Instance.BackToHome();
        } else if (SeemsInvalidTime) {
            ButlerMessage(()=>{
                VisitTo(playerId);
            });
        } else {
            VisitTo(playerId);
        }
    }

	void ButlerMessage(Action onDisappeared) {
		ButlerMessagePopup.Generate(Localization.Get("ButlerMessagePopup.MyHouseInventoryMax"), onDisappeared: () => {
			if(onDisappeared != null) {
				onDisappeared();
			}
		});
	}

    /// <summary>
    /// An avatar is chosen for the trip before the visit starts.
    /// </summary>
    void VisitTo(int playerId)
    {
        AvatarManager.Instance.SelectAvatarForOtherTerritory((avatar) => {
            IngameController.Instance.VisitFriend(avatar, playerId);
        });
    }

    public void OnCloseButtonClick()
    {
        Close();
    }
}
