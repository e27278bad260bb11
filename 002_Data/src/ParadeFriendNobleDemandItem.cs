/*
 * Draws one entry in the list of friends' noble demands. It shows the demanded goods, owned over
 * remaining, and the friend's avatar, name and rank. Select forwards the model to onSelect.
 * HasModel matches an entry by Id. Delivered refreshes the entry after a friend delivery and
 * disables select once the demand is complete.
 */
using System;
using UnityEngine;

/// <summary>
/// FriendParadeNobleDemandModelを持ち、デリバーフレンドのPrefabを表す。
/// デリバーフレンドの選択肢の一つ。
/// </summary>
public class ParadeFriendNobleDemandItem : MonoBehaviour
{
    [SerializeField] ProductItemIcon demandIcon;
    [SerializeField] UILabel demandAmount;
    [SerializeField] AvatarIconView iconView;
    [SerializeField] UILabel userNameLabel;
    [SerializeField] UILabel userRankLabel;
    [SerializeField] UIButton selectButton;
    FriendParadeNobleDemandModel nobleDemand;
    int possessioningAmount;

    public Action<FriendParadeNobleDemandModel> onSelect;

    public void Initialize(FriendParadeNobleDemandModel nobleDemand, int possessioningAmount)
    {
        this.nobleDemand = nobleDemand;
        this.possessioningAmount = possessioningAmount;
        UpdateView();

        // A model with neither an item nor a full costume-and-color pair is rejected with an
        // exception. This runs after UpdateView.
        if (nobleDemand.MstItem == null && (nobleDemand.MstCostume == null || nobleDemand.MstCostumeColor == null))
        {
            throw new Exception("ParadeFriendNobleDemandItem: model is invalid.");
        }
    }

    void UpdateView()
    {
        // Remaining demand is required minus delivered, shown beside owned stock as
        // "owned/remaining".
        var remain = nobleDemand.RequiredAmount - nobleDemand.DeliveredAmount;
        if (nobleDemand.MstItem != null)
        {
            demandIcon.Initialize(nobleDemand.MstItem);
        }
        else
        {
            demandIcon.Initialize(nobleDemand.MstCostume, nobleDemand.MstCostumeColor);
        }

        demandAmount.text = $"{possessioningAmount}/{remain}";
        iconView.Model = nobleDemand.User.HeadAvatar;
        userNameLabel.text = UserDecorator.FamilyName(nobleDemand.User);
        userRankLabel.text = MstRankDecorator.RankText(nobleDemand.User.MstRank);
    }

    /// <summary>
    /// Selectボタンタップ、デリバーフレンドの選択肢を一つ選択する。
    /// </summary>
    public void OnSelectButton()
    {
        if (onSelect != null)
        {
            onSelect(nobleDemand);
        }
    }

    /// <summary>
    /// このPrefabが指定したmodelかを判定する。
    /// </summary>
    public bool HasModel(FriendParadeNobleDemandModel nobleDemand)
    {
        // Compares Ids rather than references, so a reloaded model instance still matches its
        // entry.
        return this.nobleDemand.Id == nobleDemand.Id;
    }

    /// <summary>
    /// フレンド納品が完了し、モデルが更新されたときに呼ぶ。
    /// </summary>
    public void Delivered(int possessioningAmount)
    {
        this.possessioningAmount = possessioningAmount;
        UpdateView();
        // Select stays enabled until the updated model reports the demand as complete.
        selectButton.isEnabled = !nobleDemand.IsCompleted;
    }
}
