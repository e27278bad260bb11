/*
 * Represents one row in the avatar selection list. It shows the name, an optional workload count,
 * an AvatarPanel figure and an optional work efficiency slider, and it keeps its own selected
 * flag. The owning window calls Initialize each time a row is bound to a model. The panel and the
 * slider are therefore created once and then initialized again. Taps are passed to onTap, and the
 * owner decides whether to call Select.
 */
using UnityEngine;
using System.Linq;
using System;

public class AvatarSelectItem : MonoBehaviour
{
    [SerializeField]
    private GameObject CountObj;

    [SerializeField]
    private UILabel CountLabel;

    [SerializeField]
    private UIAvatarNameView avatarNameView;

    [SerializeField]
    private Prefab avatarPanelPrefab;

    [SerializeField]
    private Transform avatarPanelRoot;

    [SerializeField]
    private GameObject selectSpriteObj;

    [SerializeField]
    private GameObject sliderPos;

    [SerializeField]
    private Prefab avatarWorkEfficiencySliderPrefab;

    private AvatarWorkEfficiencySlider avatarWorkEfficiencySlider;

    [SerializeField]
    private UIButton button;

    public UIButton ItemButton
    {
        get { return this.button; }
    }

    public AvatarModel avatar;

    private bool selectFlag;

    private AvatarPanel avatarPanel;

    public Action<AvatarSelectItem> onTap;

    public bool IsSelect
    {
        get
        {
            return this.selectFlag;
        }
    }

    /// <summary>
    /// Reads and writes the UIButton component found on this GameObject, not the serialized button
    /// field.
    /// </summary>
    public bool IsEnabled
    {
        get
        {
            return GetComponent<UIButton>().enabled;
        }

        set
        {
            GetComponent<UIButton>().enabled = value;
        }
    }

    public void Initialize(AvatarModel avatarModel, DisplayNumType numType, bool useProposal, AnimationRequest? animRequest)
    {
        this.avatar = avatarModel;

        this.UpdateView(numType);

        // The panel is created on the first Initialize only; later calls reuse it.
        if (this.avatarPanel == null)
        {
            this.CreateUIAvatar();
        }

        this.UpdateUIAvatarView(useProposal, animRequest);
    }

    private void UpdateView(DisplayNumType numType)
    {
        this.SetCountLabel(numType);
        this.avatarNameView.Initialize(this.avatar);
    }

    private void CreateUIAvatar()
    {
        this.avatarPanel = this.avatarPanelPrefab.InstantiateTo<AvatarPanel>(this.avatarPanelRoot);
    }

    private void UpdateUIAvatarView(bool useProposal, AnimationRequest? animRequest)
    {
        // With proposals, the panel gets the proposalSent icon option and the user's proposal
        // list. Without them, it gets no icon options and a null list.
        if (useProposal)
        {
            var option = AvatarPanel.IconOption.Default;
            option.proposalSent = true;
            this.avatarPanel.Option = option;
            this.avatarPanel.Initialize(this.avatar, Game.User.Proposals.ToList(), false, animRequest);
        }
        else
        {
            this.avatarPanel.Option = AvatarPanel.IconOption.None;
            this.avatarPanel.Initialize(this.avatar, null, false, animRequest);
        }
    }

    public void OnTap()
    {
        if (this.onTap != null)
        {
            this.onTap.Invoke(this);
        }
    }

    /// <summary>
    /// Only changes the flag and the highlight sprite; the owner keeps the list of selected
    /// avatars.
    /// </summary>
    public void Select(bool onOff)
    {
        this.selectFlag = onOff;
        this.selectSpriteObj.SetActive(onOff);
    }

    private void SetCountLabel(DisplayNumType numType)
    {
        switch (numType)
        {
            // None hides the count object; Vitality writes the avatar's available workload into
            // the label.
            case DisplayNumType.None:
                this.CountObj.SetActive(false);
                break;

            case DisplayNumType.Vitality:
                this.CountLabel.text = this.avatar.AvailableWorkload().ToString();
                break;

            default:
                Debug.Log("Error");
                break;
        }
    }

    /// <summary>
    /// The slider is created under sliderPos on the first call and reused afterward. It is linked
    /// to the avatar panel's Control, so Initialize must have created the panel first.
    /// </summary>
    public void SetWorkSpeedSlider()
    {
        if (this.avatarWorkEfficiencySlider == null)
        {
            this.avatarWorkEfficiencySlider = this.avatarWorkEfficiencySliderPrefab.InstantiateTo<AvatarWorkEfficiencySlider>(this.sliderPos.transform);
        }

        this.avatarWorkEfficiencySlider.Show();
        this.avatarWorkEfficiencySlider.SetNGUIAvatar(avatarPanel.Control);
        this.avatarWorkEfficiencySlider.SetWorkEfficiency(this.avatar.ability.WorkEfficiency);
    }
}
