/*
 * Runs a trade-city party for one avatar: either the avatar given to Initialize or, when none is
 * given, the avatar recorded on the current city party, which lets a saved party resume after
 * loading. It asks the city controller for candidates; on success it shows a partner window with
 * them, and on conflict it shows the message. The paths that show a window clear the party's
 * current avatar id, and the coroutine polls a shared finish flag that is set when the last window
 * disappears. Initialize must run before Flow because it captures the city party.
 */
using System.Collections;
using Data;
using UnityEngine;

public class SequenceCityParty : SequenceBase
{
    CityPartyModel city;
    AvatarModel avatar;
    bool withCrystal;


    /// <summary>
    /// The city party is read here, at call time, not when Flow starts; a null avatar selects the
    /// resume path in PlayCityParty.
    /// </summary>
    public void Initialize(AvatarModel avatar, bool withCrystal)
    {
        city = Game.User.TradeShip.CurrentCityParty;
        this.avatar = avatar;
        this.withCrystal = withCrystal;
    }
    
    
    protected override IEnumerator Flow()
    {
        yield return PlayCityParty();
    }


    IEnumerator PlayCityParty()
    {
        bool finish = false;
        // Passed to Candidates; it becomes true only when the avatar was restored from the saved
        // party rather than passed in.
        bool isAfterLoad = false;

        // On the resume path, a missing party, a missing avatar id, or an avatar that is absent,
        // married or retired ends the sequence at once, with no window and without clearing the
        // id.
        if (avatar == null)
        {
            if (city == null) { yield break; }
            var avatarId = city.CurrentAvatarId;
            if (avatarId == null) { yield break; }

            avatar = Game.User.Avatars.Find(a => (a.id == avatarId.Value));
            if (avatar == null || avatar.IsMarried || avatar.retired) { yield break; }

            if (city.ExpiresAt != null)
            {
                // An expired party shows the time-out message, clears the id and rejects the
                // candidates before waiting for the window to close.
                if (city.ExpiresAt.Value < GameTime.Now)
                {
                    var window = TradeConfirm.GenerateOK(Localization.Get("TradeShip.CityParty.TimeOut"));
                    window.OnDisappeared = () => { finish = true; };

                    Game.User.TradeShip.CurrentCityParty.ClearCurrentAvatarId();
                    TradeManager.CityController.RejectCandidates();

                    while (!finish) { yield return null; }
                    yield break;
                }
            }
            isAfterLoad = true;
        }

        TradeManager.CityController.Candidates(avatar.id.Value, avatar.Age, withCrystal, isAfterLoad)
            .Conflict(m =>
            {
                var confirm = ConfirmWindow.GenerateOK(m);
                Game.User.TradeShip.CurrentCityParty.ClearCurrentAvatarId();
                confirm.OnDisappeared = () => { finish = true; };
            })
            .Done(r =>
            {
                // The container is matched by avatar id, and the match is passed to the window as
                // found.
                var partner = Game.User.TradeShip.AvatarContainers.Find(c => (c.AvatarId == avatar.id.Value));
                var window = SingletonBehaviour<UIManager>.Instance.PresentUI<CityPartyPartnerWindow>();
                window.Initialize(partner, r.candidates);
                window.OnDisappeared = () =>
                {
                    Game.User.TradeShip.CurrentCityParty.ClearCurrentAvatarId();
                    finish = true;
                };

                // The achievement counts one step each time the partner window is shown.
                IngameController.Instance.Achieve(Model.MstAchievement.Categories.TradeParty, 1);
            });

        while (!finish) { yield return null; }
    }
}
