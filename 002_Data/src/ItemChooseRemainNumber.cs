/*
 * Shows how many of an item remain and the avatar's available workload while it is being used;
 * Initialize must run before UpdateCount because both values are read from the stored models.
 */
using UnityEngine;
using Model;

public class ItemChooseRemainNumber : MonoBehaviour
{
    AvatarModel avatar;
    ItemModel item;

    [SerializeField] GameObject NGUIAvatar;
    [SerializeField] UILabel avatarCountLabel;
    [SerializeField] UILabel remainNumberLabel;

    public void Initialize(ItemModel item, AvatarModel avatar)
    {
        this.avatar = avatar;
        this.item = item;

        //activeになってから音がなる処理があるのでここにします
        var control = AvatarManager.Avatars.GenerateNGUIControl(avatar, NGUIAvatar);
        control.SyncAnimation(avatar);

        UpdateCount();
    }


    public void UpdateCount()
    {
        remainNumberLabel.text = item.amount.ToString();
        int physical = avatar.AvailableWorkload();
        avatarCountLabel.text = physical.ToString();
    }
}
