/*
 * Fills one ability row of an avatar. The inspector-chosen abilityType decides which
 * AvatarDecorator text goes into the decoration label and which ability field goes into the value
 * label. The numeric value is shown only for a clarified avatar. Otherwise the value label is
 * hidden and its text is left as it was, so an earlier value stays invisible rather than cleared.
 */
using UnityEngine;

public class AvatarWidgetAbilityLabels : MonoBehaviour
{
    [SerializeField]
    UILabel decorationLabel;

    [SerializeField]
    UILabel valueLabel;

    [SerializeField]
    AbilityType abilityType;

    /// <summary>
    /// Each member maps to one case in UpdateAbilityLabel. A value with no case leaves both labels
    /// unchanged.
    /// </summary>
    public enum AbilityType
    {
        Vitality,
        Intelligence,
        Charm,
        Personality
    }

    public void UpdateAbilityLabel(AvatarModel avatar)
    {
        var isClarified = avatar.IsClarified;
        // Visibility is set before the switch, so it applies whichever ability this row shows.
        valueLabel.gameObject.SetActive(isClarified);

        switch (abilityType)
        {
            case AbilityType.Vitality:
                decorationLabel.text = AvatarDecorator.VitalityText(avatar);
                if (isClarified)
                {
                    valueLabel.text = avatar.ability.vitality.ToString();
                }
                break;

            case AbilityType.Intelligence:
                decorationLabel.text = AvatarDecorator.IntelligenceText(avatar);
                if (isClarified)
                {
                    valueLabel.text = avatar.ability.intelligence.ToString();
                }
                break;

            case AbilityType.Charm:
                decorationLabel.text = AvatarDecorator.CharmText(avatar);
                if (isClarified)
                {
                    valueLabel.text = avatar.ability.charm.ToString();
                }
                break;

            case AbilityType.Personality:
                decorationLabel.text = AvatarDecorator.PersonalityText(avatar);
                if (isClarified)
                {
                    valueLabel.text = avatar.ability.personality.ToString();
                }
                break;
        }
    }
}
