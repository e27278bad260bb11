/*
 * One selectable rank badge in the sort filter. It shows the icon for its rank stage, plus a
 * dimmed overlay and label while deselected. Each tap flips that state and reports the rank and
 * the new state through onSelect.
 */
using UnityEngine;
using Model;
using System;

public class FriendSortRankItem : MonoBehaviour
{
    [SerializeField] private UISprite rankIcon;
    [SerializeField] private UISprite rankBgIcon;
    [SerializeField] private UISprite disableRankIcon;
    [SerializeField] private UILabel disableLabel;

    int rankValue;
    bool disable;

    public Action<int, bool> onSelect;

    public void Initialize(int rankValue)
    {

        this.rankValue = rankValue;
        SetIcon();
        SetActive(false);
    }

    private void SetIcon()
    {
        int stage = MstRank.CalcRank(rankValue);

        rankIcon.spriteName = MstRank.GetRankIconPath(stage);
        rankBgIcon.spriteName = MstRank.GetRankBgIconPath(stage);


        disableRankIcon.spriteName = MstRank.GetRankBgIconPath(stage);
        disableRankIcon.color = new Color(0, 0, 0, 0.5f);

    }

    public void OnSwitchIcon()
    {
        // Passing the current disable flag into SetActive inverts it: a disabled badge becomes
        // active, and onSelect then receives false.
        SetActive(disable);

        if (onSelect != null)
        {
            onSelect(rankValue, disable);
        }
    }

    public void SetActive(bool flag)
    {
        disable = !flag;
        disableRankIcon.gameObject.SetActive(disable);
        disableLabel.gameObject.SetActive(disable);
    }
}
