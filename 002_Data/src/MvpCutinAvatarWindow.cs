/*
 * Sets up an MVP avatar cut-in. The best-friend icon and its "+points" label show only when the
 * friend support point is positive; otherwise the icon is hidden and the label text is left
 * unchanged.
 */
using UnityEngine;

public class MvpCutinAvatarWindow : CutinAvatarWindow
{
    [SerializeField]
    private GameObject bestFriendIcon = null;

    [SerializeField]
    private UILabel bestFriendPointLabel = null;

    public void InitializeMvp(
        CutinType cutinType,
        AvatarModel avatar,
        int friendSupportPoint)
    {
        Initialize(cutinType, avatar);

        bool includeFriendSupport = friendSupportPoint > 0;

        bestFriendIcon.SetActive(includeFriendSupport);

        if (includeFriendSupport)
        {
            bestFriendPointLabel.text = Localization.Format("Common.Plus.Text", friendSupportPoint);
        }
    }
}
