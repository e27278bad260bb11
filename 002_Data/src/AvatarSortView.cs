/*
 * Lets the player build a sort setting from two button groups, an order (ascending or descending)
 * and a category (a skill, an ability or dress code), and publishes it through OnSortObservable
 * when the sort button is pressed. Each handler writes into one shared SortConfig and then
 * refreshes the button states. The chosen button in a group is disabled to mark it as selected,
 * and the previously chosen one is enabled again. Initialize must run before any handler or
 * OnSortObservable, since it creates both the config and the subject.
 */
using UnityEngine;
using System;
using UniRx;

public class AvatarSortView : NavigationUI
{
    [SerializeField]
    private UIButton            ascendButton;
    [SerializeField]
    private UIButton            descendButton;
    [SerializeField]
    private UIButton            farmingButton;
    [SerializeField]
    private UIButton            fishingButton;
    [SerializeField]
    private UIButton            huntingButton;
    [SerializeField]
    private UIButton            miningButton;
    [SerializeField]
    private UIButton            smithingButton;
    [SerializeField]
    private UIButton            cookingButton;
    [SerializeField]
    private UIButton            tailoringButton;
    [SerializeField]
    private UIButton            talkingButton;
    [SerializeField]
    private UIButton            voyagingButton;
    [SerializeField]
    private UIButton            dressCodeButton;
    [SerializeField]
    private UIButton            vitalityButton;
    [SerializeField]
    private UIButton            intelligenceButton;
    [SerializeField]
    private UIButton            charmButton;
    [SerializeField]
    private UIButton            personalityButton;
    [SerializeField]
    private UIButton            sortButton;

    /// <summary>
    /// The button marked as chosen in the order group; null until an order is first picked.
    /// </summary>
    private UIButton            currentOrderButton;
    /// <summary>
    /// The button marked as chosen in the category group; null until a category is first picked.
    /// </summary>
    private UIButton            currentCategoryButton;
    /// <summary>
    /// One config object changed by every handler. OnSort sends this same object each time, so a
    /// subscriber that keeps it sees later changes.
    /// </summary>
    private SortConfig          sortConfig;
    //外部に渡すのは方向と順番
    private UniRx.Subject<SortConfig> onSortSubject;

    /// <summary>
    /// 外部アクセス用Subject
    /// </summary>
    public IObservable<SortConfig> OnSortObservable
    {
        get
        {
            // AsObservable exposes the stream for subscribing without letting callers push values
            // into it.
            return onSortSubject.AsObservable();
        }
    }

    public void Initialize()
    {
        //new default
        sortConfig = new SortConfig();
        // Both set to None, so the view starts with the sort button disabled.
        sortConfig.orderType = SortConfig.OrderType.None;
        sortConfig.sortTarget = SortConfig.SortTarget.None;

        // Each Initialize call makes a new subject, so subscribers to an earlier one stop
        // receiving values.
        onSortSubject = new UniRx.Subject<SortConfig>();

        //nonactive
        ActivateSortButton();
    }

    /// <summary>
    /// Moves the selection mark within the order group. It enables the old button again, picks the
    /// button matching orderType, disables that button, then rechecks the sort button. Going from
    /// Ascend to Descend enables ascendButton and disables descendButton.
    /// </summary>
    private void ActivateOrderButton()
    {
        if(currentOrderButton != null)
        {
            currentOrderButton.isEnabled = true;
        }
        if(sortConfig.orderType == SortConfig.OrderType.Ascend)
        {
            currentOrderButton = ascendButton;
        }
        else if(sortConfig.orderType == SortConfig.OrderType.Descend)
        {
            currentOrderButton = descendButton;
        }
        currentOrderButton.isEnabled = false;

        ActivateSortButton();
    }

    /// <summary>
    /// The same swap for the category group. The skill or ability subtype picks the button within
    /// its group, and dress code has a single button.
    /// </summary>
    private void ActivateCategoryButton()
    {
        if(currentCategoryButton != null)
        {
            currentCategoryButton.isEnabled = true;
        }
        switch (sortConfig.sortTarget)
        {
            case SortConfig.SortTarget.Skill:
                // Each check compares against the skillType that the handler set just before
                // calling here, so the one matching button is picked.
                if (sortConfig.skillType == Skill.Type.Farming)
                {
                    currentCategoryButton = farmingButton;
                }

                if (sortConfig.skillType == Skill.Type.Cooking)
                {
                    currentCategoryButton = cookingButton;
                }

                if (sortConfig.skillType == Skill.Type.Fishing)
                {
                    currentCategoryButton = fishingButton;
                }

                if (sortConfig.skillType == Skill.Type.Hunting)
                {
                    currentCategoryButton = huntingButton;
                }

                if (sortConfig.skillType == Skill.Type.Mining)
                {
                    currentCategoryButton = miningButton;
                }

                if (sortConfig.skillType == Skill.Type.Smithing)
                {
                    currentCategoryButton = smithingButton;
                }

                if (sortConfig.skillType == Skill.Type.Tailoring)
                {
                    currentCategoryButton = tailoringButton;
                }

                if (sortConfig.skillType == Skill.Type.Talking)
                {
                    currentCategoryButton = talkingButton;
                }

                if (sortConfig.skillType == Skill.Type.Voyaging)
                {
                    currentCategoryButton = voyagingButton;
                }

                break;
            case SortConfig.SortTarget.Ability:
                if (sortConfig.abilityType == AvatarModel.Ability.Type.Charm)
                {
                    currentCategoryButton = charmButton;
                }

                if (sortConfig.abilityType == AvatarModel.Ability.Type.Intelligence)
                {
                    currentCategoryButton = intelligenceButton;
                }

                if (sortConfig.abilityType == AvatarModel.Ability.Type.Personality)
                {
                    currentCategoryButton = personalityButton;
                }

                if (sortConfig.abilityType == AvatarModel.Ability.Type.Vitality)
                {
                    currentCategoryButton = vitalityButton;
                }

                break;
            // Dress code has no subtype, so any skillType or abilityType left from earlier picks
            // is ignored here.
            case SortConfig.SortTarget.DressCode:
                currentCategoryButton = dressCodeButton;

                break;
            default:
                break;
        }
        currentCategoryButton.isEnabled = false;

        ActivateSortButton();
    }

    /// <summary>
    /// Enabled only when both groups have a choice. After OnAscend alone, sortTarget is still None,
    /// so the button stays disabled.
    /// </summary>
    private void ActivateSortButton()
    {
        if (sortConfig.sortTarget != SortConfig.SortTarget.None && sortConfig.orderType != SortConfig.OrderType.None )
        {
            sortButton.isEnabled = true;
        }
        else
        {
            sortButton.isEnabled = false;
        }
    }

    /// <summary>
    /// Order handlers change only orderType, so a category already chosen is kept.
    /// </summary>
    public void OnAscend()
    {
        sortConfig.orderType = SortConfig.OrderType.Ascend;
        ActivateOrderButton();
    }

    public void OnDescend()
    {
        sortConfig.orderType = SortConfig.OrderType.Descend;
        ActivateOrderButton();
    }

    /// <summary>
    /// Skill handlers set the target and the subtype together. abilityType keeps its old value but
    /// is not read while the target is Skill.
    /// </summary>
    public void OnFarming()
    {
        sortConfig.sortTarget = SortConfig.SortTarget.Skill;
        sortConfig.skillType = Skill.Type.Farming;
        ActivateCategoryButton();
    }

    public void OnFishing()
    {
        sortConfig.sortTarget = SortConfig.SortTarget.Skill;
        sortConfig.skillType = Skill.Type.Fishing;
        ActivateCategoryButton();
    }

    public void OnHunting()
    {
        sortConfig.sortTarget = SortConfig.SortTarget.Skill;
        sortConfig.skillType = Skill.Type.Hunting;
        ActivateCategoryButton();
    }

    public void OnMining()
    {
        sortConfig.sortTarget = SortConfig.SortTarget.Skill;
        sortConfig.skillType = Skill.Type.Mining;
        ActivateCategoryButton();
    }

    public void OnSmithing()
    {
        sortConfig.sortTarget = SortConfig.SortTarget.Skill;
        sortConfig.skillType = Skill.Type.Smithing;
        ActivateCategoryButton();
    }

    public void OnCooking()
    {
        sortConfig.sortTarget = SortConfig.SortTarget.Skill;
        sortConfig.skillType = Skill.Type.Cooking;
        ActivateCategoryButton();
    }

    public void OnTailoring()
    {
        sortConfig.sortTarget = SortConfig.SortTarget.Skill;
        sortConfig.skillType = Skill.Type.Tailoring;
        ActivateCategoryButton();
    }

    public void OnTalking()
    {
        sortConfig.sortTarget = SortConfig.SortTarget.Skill;
        sortConfig.skillType = Skill.Type.Talking;
        ActivateCategoryButton();
    }

    public void OnVoyaging()
    {
        sortConfig.sortTarget = SortConfig.SortTarget.Skill;
        sortConfig.skillType = Skill.Type.Voyaging;
        ActivateCategoryButton();
    }

    /// <summary>
    /// Only the target changes here; skillType and abilityType keep their values.
    /// </summary>
    public void OnDressCode()
    {
        sortConfig.sortTarget = SortConfig.SortTarget.DressCode;
        ActivateCategoryButton();
    }

    /// <summary>
    /// Ability handlers work like the skill handlers but set abilityType.
    /// </summary>
    public void OnVitality()
    {
        sortConfig.sortTarget = SortConfig.SortTarget.Ability;
        sortConfig.abilityType = AvatarModel.Ability.Type.Vitality;
        ActivateCategoryButton();
    }

    public void OnIntelligence()
    {
        sortConfig.sortTarget = SortConfig.SortTarget.Ability;
        sortConfig.abilityType = AvatarModel.Ability.Type.Intelligence;
        ActivateCategoryButton();
    }

    public void OnCharm()
    {
        sortConfig.sortTarget = SortConfig.SortTarget.Ability;
        sortConfig.abilityType = AvatarModel.Ability.Type.Charm;
        ActivateCategoryButton();
    }

    public void OnPersonality()
    {
        sortConfig.sortTarget = SortConfig.SortTarget.Ability;
        sortConfig.abilityType = AvatarModel.Ability.Type.Personality;
        ActivateCategoryButton();
    }

    /// <summary>
    /// Emits the shared config as it stands. Whether it is complete is enforced only by the sort
    /// button's enabled state.
    /// </summary>
    public void OnSort()
    {
        onSortSubject.OnNext(sortConfig);
    }
}
