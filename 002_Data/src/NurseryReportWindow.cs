/*
 * Fills a report window from a nursery report model and an avatar: name, age, gender icon, an
 * avatar puppet, signed stat gains, optional bonus rows, rank-point rows, and a behaviour stamp
 * with matching text and animation. Initialize does all of this in one pass. It also adds the
 * report's gains plus bonuses to the avatar's ability values, so calling it twice for the same
 * report applies them twice. The bonus and rank-bonus arrays are indexed by the private enums, so
 * their inspector order must match the enum values.
 */
using UnityEngine;


public class NurseryReportWindow : WindowUI
{
    
    /// <summary>
    /// Sprite names indexed by Behavior value, so at least four entries are needed: Great,
    /// Tolerably, Bad and None.
    /// </summary>
    [SerializeField] private string[] stampSpriteNameArray;
    /// <summary>
    /// Localization keys indexed by Behavior value and read through GetBehaviorText; four entries
    /// are needed for the same reason.
    /// </summary>
    [SerializeField] private string[] attitudeKeyArray;
    [SerializeField] private UISprite stampSprite;
    [SerializeField] private GameObject avatorPos;
    [SerializeField] private UILabel avatorNameLabel;
    [SerializeField] private UILabel avatorAgeLabel;
    [SerializeField] private UISprite maleSprite;
    [SerializeField] private UISprite femaleSprite;
    [SerializeField] private UILabel expLabel;         
    [SerializeField] private UILabel vitalityLabel;    
    [SerializeField] private UILabel intelligencetLabel;  
    [SerializeField] private UILabel charmLabel;
    [SerializeField] private UILabel behaviorLabel;
    /// <summary>
    /// Bonus rows in Performance order: index 0 Exp, 1 Vitality, 2 Intelligence, 3 Charm.
    /// valueLabelArray must line up with it and be at least as long.
    /// </summary>
    [SerializeField] private GameObject[] bonusObjectArray;
    [SerializeField] private UILabel[] valueLabelArray;
    /// <summary>
    /// Rank-bonus rows in AbilityItem order (Vitality, Intelligence, Charm);
    /// rankBonusValueLabelArray must match it index for index.
    /// </summary>
    [SerializeField] private GameObject[] rankBonusObjectArray;
    [SerializeField] private UILabel[] rankBonusValueLabelArray;
    [SerializeField] private UILabel timeoutLabel;

    

    #region Enum
    /// <summary>
    /// Performance values double as indexes into bonusObjectArray and valueLabelArray.
    /// </summary>
    private enum Performance
    {
        Exp = 0,
        Vitality = 1,
        Intelligence = 2,
        Charm = 3,
    }

    private enum AbilityItem
    {
        Vitality = 0,
        Intelligence = 1,
        Charm = 2,
    }

    /// <summary>
    /// Behavior values index both stampSpriteNameArray and attitudeKeyArray; None is also the
    /// fallback for an unknown model.behavior.
    /// </summary>
    private enum Behavior
    {
        Great = 0,
        Tolerably = 1,
        Bad  = 2,
        None = 3,
    }
    #endregion

    public void Initialize(NurseryReportModel model, AvatarModel avatarModel)
    {
        AvatarModel avatar = avatarModel;
        this.avatorNameLabel.text = avatar.name;

        avatorAgeLabel.text = AvatarDecorator.AgeText(avatar, true);
        this.maleSprite.transform.gameObject.SetActive(avatar.IsMale);
        this.femaleSprite.transform.gameObject.SetActive(avatar.IsFemale);

        // The generated avatar control is placed under avatorPos and its local position zeroed so
        // it sits exactly on that anchor; its animation is chosen later from the behaviour.
        NGUIAvatarControl avatorControl = AvatarManager.Avatars.GenerateNGUIControl(avatar, this.avatorPos);
        avatorControl.transform.localPosition = Vector3.zero;

        // Format "+0;-0" puts a plus on positives and a minus on negatives, e.g. 3 becomes "+3"
        // and -2 becomes "-2"; zero takes the first section and shows "+0".
        this.expLabel.text = model.expPoint.ToString("+0;-0");
        this.vitalityLabel.text = model.vitality.ToString("+0;-0");
        this.intelligencetLabel.text = model.intelligence.ToString("+0;-0");
        this.charmLabel.text = model.charm.ToString("+0;-0");
        

        // ボーナス
        for (int i = 0; i < this.bonusObjectArray.Length; i++)
        {
            // The loop index is cast to Performance, so any row past index 3 hits default, only
            // logs, and keeps its current active state.
            switch ((Performance)i)
            {
                case Performance.Exp:
                    {
                        // A row is shown only for a strictly positive bonus; zero or a negative
                        // value hides it, and its label keeps whatever text it had.
                        bool active = (model.bonusExpPoint > 0);
                        this.bonusObjectArray[i].SetActive(active);

                        if (active)
                            this.valueLabelArray[i].text = model.bonusExpPoint.ToString("+0;-0");
                    }
                    break;

                case Performance.Vitality:
                    {
                        bool active = (model.bonusVitality > 0);
                        this.bonusObjectArray[i].SetActive(active);

                        if (active)
                            this.valueLabelArray[i].text = model.bonusVitality.ToString("+0;-0");
                    }
                    break;

                case Performance.Intelligence:
                    {
                        bool active = (model.bonusIntelligence > 0);
                        this.bonusObjectArray[i].SetActive(active);

                        if (active)
                            this.valueLabelArray[i].text = model.bonusIntelligence.ToString("+0;-0");
                    }
                    break;

                case Performance.Charm:
                    {
                        bool active = (model.bonusCharm > 0);
                        this.bonusObjectArray[i].SetActive(active);

                        if (active)
                            this.valueLabelArray[i].text = model.bonusCharm.ToString("+0;-0");
                    }
                    break;

                default:
                    Debug.Log("TutorReportWindow#Initialize : bonus error");
                    break;
            }
        }

        // ランクボーナス
        for (int i = 0; i < this.rankBonusObjectArray.Length; i++)
        {
            // Same pattern for rank points: the index is cast to AbilityItem, a row shows only
            // when its points are above zero, and extra rows fall to default.
            switch ((AbilityItem)i)
            {
                case AbilityItem.Vitality:
                    {
                        bool active = (model.rankPointFromVitality > 0);
                        this.rankBonusObjectArray[i].SetActive(active);

                        if (active)
                            this.rankBonusValueLabelArray[i].text = model.rankPointFromVitality.ToString("+0;-0");
                    }
                    break;

                case AbilityItem.Intelligence:
                    {
                        bool active = (model.rankPointFromIntelligence > 0);
                        this.rankBonusObjectArray[i].SetActive(active);

                        if (active)
                            this.rankBonusValueLabelArray[i].text = model.rankPointFromIntelligence.ToString("+0;-0");
                    }
                    break;

                case AbilityItem.Charm:
                    {
                        bool active = (model.rankPointFromCharm > 0);
                        this.rankBonusObjectArray[i].SetActive(active);

                        if (active)
                            this.rankBonusValueLabelArray[i].text = model.rankPointFromCharm.ToString("+0;-0");
                    }
                    break;

               default:
                    Debug.Log("TutorReportWindow#Initialize : rankBonus error");
                    break;
            }
        }

        // Writes the report into the avatar as base gain plus bonus per ability, e.g. vitality 5
        // with bonus 2 adds 7. Exp and rank points are only displayed, not added here.
        avatarModel.ability.vitality      += model.vitality        + model.bonusVitality;
        avatarModel.ability.intelligence  += model.intelligence    + model.bonusIntelligence;
        avatarModel.ability.charm         += model.charm           + model.bonusCharm;

        // 印
        this.stampSprite.transform.gameObject.SetActive(true);

        // A praise count of zero or less overrides the behaviour value. It shows the None stamp
        // and text, plays the idle animation, shows the timeout label, then returns early.
        if (model.praiseCount <= 0)
        {
			this.behaviorLabel.text = this.GetBehaviorText(Behavior.None);
            this.stampSprite.spriteName = this.stampSpriteNameArray[(int)Behavior.None];

            avatorControl.ChangeAnimation(AnimationRequest.Avatar.Idle());

            this.timeoutLabel.gameObject.SetActive(true);

            return;
        }

        // Great and Tolerably play the happy animation and Bad plays idle; all three hide the
        // timeout label. Any other value is treated like None and shows it.
        switch ((Behavior)model.behavior)
        {
            case Behavior.Great:
                this.behaviorLabel.text = this.GetBehaviorText(Behavior.Great);
                this.stampSprite.spriteName = this.stampSpriteNameArray[(int)Behavior.Great];

                avatorControl.ChangeAnimation(AnimationRequest.Avatar.Happy());
                this.timeoutLabel.gameObject.SetActive(false);
                break;

            case Behavior.Tolerably:
                this.behaviorLabel.text = this.GetBehaviorText(Behavior.Tolerably);
                this.stampSprite.spriteName = this.stampSpriteNameArray[(int)Behavior.Tolerably];

                avatorControl.ChangeAnimation(AnimationRequest.Avatar.Happy());
                this.timeoutLabel.gameObject.SetActive(false);
                break;

            case Behavior.Bad:
                this.behaviorLabel.text = this.GetBehaviorText(Behavior.Bad);
                this.stampSprite.spriteName = this.stampSpriteNameArray[(int)Behavior.Bad];

                avatorControl.ChangeAnimation(AnimationRequest.Avatar.Idle());

                this.timeoutLabel.gameObject.SetActive(false);
                break;

            default:
				this.behaviorLabel.text = this.GetBehaviorText(Behavior.None);
                this.stampSprite.spriteName = this.stampSpriteNameArray[(int)Behavior.None];

                avatorControl.ChangeAnimation(AnimationRequest.Avatar.Idle());

                this.timeoutLabel.gameObject.SetActive(true);
                break;
        }

        Debug.Log("NurseryReportWindow#Initialize : end");
    }

	/// <summary>
	/// Looks up the localized text for a behaviour through its key in attitudeKeyArray.
	/// </summary>
	private string GetBehaviorText(Behavior behavior)
	{
		return Localization.Get(this.attitudeKeyArray[(int)behavior]);
	}
}
