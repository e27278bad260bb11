/*
 * Navigation bar that shows an avatar's name and rank icon. Set caches the avatar and its rank
 * master row, then UpdateView redraws both. NPC avatars get their rank by looking up rankLevel,
 * and other avatars take it from their user profile.
 */
using UnityEngine;

public class AvatarNavigationBar : UINavigationBar
{
    [SerializeField]
    private UIAvatarNameView nameView;

    [SerializeField]
    private RankIcon rankIcon;

    private AvatarModel avatar;

    private Model.MstRank mstRank;

    public void Set(AvatarModel avatar)
    {
        this.avatar = avatar;
        this.mstRank = GetMstRank(avatar);

        UpdateView();
    }

    private Model.MstRank GetMstRank(AvatarModel avatar)
    {
        // The NPC test comes before the null test; `is` is false for null, so a null avatar still
        // reaches the return below.
        if (avatar is NpcAvatarModel)
        {
            NpcAvatarModel npcAvatar = avatar as NpcAvatarModel;
            return Model.MstRank.FindByRankLevel(npcAvatar.rankLevel);
        }

        if (avatar == null)
        {
            return null;
        }

        if (avatar.UserProfile == null)
        {
            return null;
        }

        return avatar.UserProfile.MstRank;
    }

    public override void UpdateView()
    {
        this.nameView.Initialize(this.avatar);

        this.SetRank();
    }

    private void SetRank()
    {
        // The rank icon is hidden when there is no avatar or no rank was found.
        var rank = this.avatar != null ? this.mstRank : null;

        if (rank != null)
        {
            this.rankIcon.gameObject.SetActive(true);
            this.rankIcon.Initialize(rank);
        }
        else
        {
            this.rankIcon.gameObject.SetActive(false);
        }
    }
}
