/*
 * Handles one bring-friend schedule. Schedules that fail validation are dropped, and the player is
 * told when the time limit has passed. Otherwise the bring-friend window opens, and the schedule
 * is removed once it is completed or expired.
 */
using System.Collections;
using UnityEngine;

public class SequenceBringFriend : SequenceBase
{
    private NpcSpouseScheduleModel schedule;

    public void Initialize(NpcSpouseScheduleModel schedule)
    {
        this.schedule = schedule;
    }

    protected override IEnumerator Flow()
    {
        yield return PlayBringFriend();
    }

    private IEnumerator PlayBringFriend()
    {
        // A false result ends the sequence with no UI.
        if (!NpcSpouseScheduler.ValidateAndRemove(schedule))
        {
            yield break;
        }

        AvatarModel avatar = Game.User.Avatars.FindByID(schedule.AvatarId);
        // An expired schedule is removed before the notice opens, and the bring-friend window is
        // skipped.
        if (schedule.IsExpired)
        {
            NpcSpouseScheduler.Remove(schedule);
            bool closed = false;
            AvatarCommentWindow confirm = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarCommentWindow>();
            confirm.Initialize(avatar, Localization.Get("SequenceBringFriend.FriendTimeLimitOver.Message"), Localization.Get("SequenceBringFriend.FriendTimeLimitOver.SubMessage"), AnimationRequest.Avatar.Idle());
            confirm.onClose = () => closed = true;
            while (!closed)
            {
                yield return null;
            }
            yield break;
        }

        bool finish = false;
        BringFriendWindow window = SingletonBehaviour<UIManager>.Instance.PresentUI<BringFriendWindow>();
        // This disappear callback is the only thing that ends the wait below.
        window.OnDisappeared = () => finish = true;
        window.Initialize(avatar, schedule);
        while (!finish)
        {
            yield return null;
        }
        // A schedule still in progress after the window closes stays in the scheduler.
        if (schedule.IsCompleted || schedule.IsExpired)
        {
            NpcSpouseScheduler.Remove(schedule);
        }
    }
}
