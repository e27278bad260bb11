/*
 * One selectable row of the period picker. Initialize fills the labels from an AvatarPeriodOption
 * and keeps its id, and a click hands that id back through onSelect.
 */
using System;
using UnityEngine;

public class AvatarPeriodItem : MonoBehaviour
{
    [SerializeField]
    private UILabel periodLabel;
    [SerializeField]
    private UILabel crystalLabel;
    [SerializeField]
    private UIButton button;
    [SerializeField]
    private GameObject disabledCover;
    private int id;

    public Action<int> onSelect;

    public void Initialize(AvatarPeriodOption option)
    {
        id                  = option.id;
        periodLabel.text    = Localization.Format("AvatarPeriodWindow.Date", option.period);
        // A price of zero or below shows the localized free label instead of a number: needCrystal
        // 0 shows the free text, 30 shows "30".
        if (option.needCrystal <= 0)
        {
            crystalLabel.text = Localization.Get("AvatarPeriodWindow.FreePrice");
        }
        else
        {
            crystalLabel.text = option.needCrystal.ToString();
        }

        // A disabled option both blocks the button and shows the cover over the row.
        button.isEnabled    = option.isEnabled;

        disabledCover.SetActive(!option.isEnabled);
    }

    public void OnClicked()
    {
        if (onSelect != null) onSelect(id);
    }
}
