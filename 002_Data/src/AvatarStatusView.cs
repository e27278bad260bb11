/*
 * Fills an avatar status panel from an AvatarModel: name, age text, a gender sprite, four ability
 * labels and a star row for each of nine skills. Initialize is the single entry point; it writes
 * the header widgets directly and then hands off to SetAbilityLabels and SetSkillLevelStars, so
 * calling it again for another avatar overwrites every shown value.
 */
using UnityEngine;

public class AvatarStatusView : MonoBehaviour
{
  [SerializeField]
  private UILabel nameLabel;
  [SerializeField]
  private UILabel ageLabel;
  [SerializeField]
  private UISprite maleSprite;
  [SerializeField]
  private UISprite femaleSprite;

  [SerializeField]
  private UILabel vitalityLabel;

  [SerializeField]
  private UILabel intelligenceLabel;

  [SerializeField]
  private UILabel charmLabel;

  [SerializeField]
  private UILabel personalityLabel;

  [SerializeField]
  private LevelStars farmingStars;
  [SerializeField]
  private LevelStars fishingStars;
  [SerializeField]
  private LevelStars huntingStars;
  [SerializeField]
  private LevelStars miningStars;
  [SerializeField]
  private LevelStars smithingStars;
  [SerializeField]
  private LevelStars cookingStars;
  [SerializeField]
  private LevelStars tailoringStars;
  [SerializeField]
  private LevelStars talkingStars;
  [SerializeField]
  private LevelStars voyagingStars;

  public void Initialize(AvatarModel avatar, bool isOb)
  {
    nameLabel.text = avatar.name;
    ageLabel.text = AvatarDecorator.AgeText(avatar, true);
    // The two sprites are toggled independently, each by its own flag on the model.
    maleSprite.enabled = avatar.IsMale;
    femaleSprite.enabled = avatar.IsFemale;

    SetAbilityLabels(avatar, isOb);

    SetSkillLevelStars(avatar.skill);
  }

  private void SetAbilityLabels(AvatarModel avatar, bool isOb)
  {
    var clarified = avatar.clarified;
    var ability = avatar.ability;

    // Exact numbers appear when the avatar is clarified or when isOb is passed as true; otherwise
    // each label takes the descriptive text AvatarDecorator builds from the avatar, so the raw
    // values stay hidden.
    if (clarified || isOb) {
      vitalityLabel.text = ability.vitality.ToString();
      intelligenceLabel.text = ability.intelligence.ToString();
      charmLabel.text = ability.charm.ToString();
      personalityLabel.text = ability.personality.ToString();
    } else {
      vitalityLabel.text = AvatarDecorator.VitalityText(avatar);
      intelligenceLabel.text = AvatarDecorator.IntelligenceText(avatar);
      charmLabel.text = AvatarDecorator.CharmText(avatar);
      personalityLabel.text = AvatarDecorator.PersonalityText(avatar);
    }
  }

  /// <summary>
  /// Each LevelStars row gets the matching level from the Skill object; the rows share no state, so
  /// their order does not matter.
  /// </summary>
  private void SetSkillLevelStars(Skill skill)
  {
    farmingStars.SetSprites(skill.FarmingLevel);
    fishingStars.SetSprites(skill.FishingLevel);
    huntingStars.SetSprites(skill.HuntingLevel);
    miningStars.SetSprites(skill.MiningLevel);
    smithingStars.SetSprites(skill.SmithingLevel);
    cookingStars.SetSprites(skill.CookingLevel);
    tailoringStars.SetSprites(skill.TailoringLevel);
    talkingStars.SetSprites(skill.TalkingLevel);
    voyagingStars.SetSprites(skill.VoyagingLevel);
  }
}
