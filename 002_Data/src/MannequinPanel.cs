/*
 * Shows a mannequin of the costume's gender wearing one costume and colour; both the first setup
 * and later reloads build a new mannequin model and load it without atlas caching.
 */
using UnityEngine;

public class MannequinPanel : BaseUI
{
    [SerializeField]
    private UITwoSidesAvatarView avatarView;

    public void Initialize(Model.MstCostume mstCostume, Model.MstCostumeColor mstCostumeColor)
    {
        LoadAvatar(mstCostume, mstCostumeColor);
    }

    public void LoadAvatar(Model.MstCostume mstCostume, Model.MstCostumeColor mstCostumeColor)
    {
        var avatarModel = DummyAvatarModelFactory.Mannequin(mstCostume.Gender);
        avatarModel.costume.Mst = mstCostume;
        avatarModel.costume.Color = mstCostumeColor;
        avatarView.Load(avatarModel, AtlasOption.NoCache);
    }
}
