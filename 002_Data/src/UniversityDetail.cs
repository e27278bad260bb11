/*
 * Fills a university detail panel with the description and, for each of vitality, intelligence and
 * charm, a row showing the entry requirement, the applied change range and the ability upper and
 * lower limits. UpdateDetail is the entry point and calls the requirement and result updates in
 * turn. When the university is locked or not activated for the user, every row shows dashes
 * instead of values. The nested Label struct holds one row's four labels and formats each of them.
 */
using System;
using UnityEngine;

[Serializable]
public class UniversityDetail
{
	[SerializeField] private UILabel descriptionLabel;
	[SerializeField] private Label vitalityLabel;
    [SerializeField] private Label intelligenceLabel;
    [SerializeField] private Label charmLabel;

    [Serializable]
    public struct Label
    {
	    public UILabel condition;
	    public UILabel result;
	    public UILabel upper;
	    public UILabel lower;

	    public void LockCondition()
	    {
		    condition.color = Color.black;
		    condition.text = "--";
	    }

	    public void LockResult()
	    {
		    result.text = "         --";
	    }

	    public void LockLimit()
	    {
		    upper.text = "-";
		    lower.text = "-";
	    }

	    public void UpdateCondition(Model.MstUniversityRequirement req, AvatarModel avatar)
        {
	        // No requirement for this ability is shown as the localized "regardless" text in
	        // black.
	        if (req == null)
	        {
		        condition.text = Localization.Get("SelectUniversityView.IsRegardless");
		        condition.color = Color.black;
		        return;
	        }

	        string key = string.Empty;
	        // Any operator other than these two leaves the suffix empty, so only the value shows.
	        switch (req.RelationalOperator)
	        {
				case Model.MstUniversityRequirement.RelationalOperators.GraterThanEqual:
					key = Localization.Get("SelectUniversityView.GraterThanEqual");
					break;

			    case Model.MstUniversityRequirement.RelationalOperators.LessThanEqual:
					key = Localization.Get("SelectUniversityView.LessThanEqual");
					break;
	        }

			// The value comes first and the localized operator suffix follows it, for example 50
			// followed by the greater-than-or-equal text.
			condition.text = req.Value + key;
			// Red marks a requirement the given avatar does not meet.
			if (req.IsRequirementMet(avatar))
				condition.color = Color.black;
			else
				condition.color = Color.red;
        }

        public void UpdateResult(int minValue, int maxValue)
        {
			// The format "+0;-0" gives a plus sign to positive values and zero and a minus sign to
			// negative values: min -3 and max 5 become "-3" and "+5", and 0 becomes "+0".
			result.text = Localization.Format("SelectUniversityView.AbilityResult", minValue.ToString("+0;-0"), maxValue.ToString("+0;-0"));
        }

        public void UpdateUpperLimit(int value)
        {
	        upper.text = value.ToString();
        }

        public void UpdateLowerLimit(int value)
        {
	        lower.text = value.ToString();
        }
    }

	public void UpdateDetail(Model.MstUniversity mstUniversity, AvatarModel avatar)
	{
		descriptionLabel.text = mstUniversity.Description;

		UpdateRequirements(mstUniversity, avatar);
		UpdateResult(mstUniversity);
	}

	private void UpdateRequirements(Model.MstUniversity mstUniversity, AvatarModel avatar)
	{
		// UpdateResult uses the same lock test, so requirements and results are hidden together.
		if (mstUniversity.IsLocked() || !Game.User.IsActivateUniversity(mstUniversity))
		{
			vitalityLabel.LockCondition();
			intelligenceLabel.LockCondition();
			charmLabel.LockCondition();
			return;
		}

		var vit = mstUniversity.FindRequirement(Model.MstUniversityRequirement.Categories.Vitality);
		vitalityLabel.UpdateCondition(vit, avatar);

		var iq = mstUniversity.FindRequirement(Model.MstUniversityRequirement.Categories.Intelligence);
		intelligenceLabel.UpdateCondition(iq, avatar);

		var cha = mstUniversity.FindRequirement(Model.MstUniversityRequirement.Categories.Charm);
		charmLabel.UpdateCondition(cha, avatar);
	}

	private void UpdateResult(Model.MstUniversity mstUniversity)
	{
		if (mstUniversity.IsLocked() || !Game.User.IsActivateUniversity(mstUniversity))
		{
			vitalityLabel.LockResult();
			intelligenceLabel.LockResult();
			charmLabel.LockResult();

			vitalityLabel.LockLimit();
			intelligenceLabel.LockLimit();
			charmLabel.LockLimit();
			return;
		}

		vitalityLabel.UpdateResult(mstUniversity.AppliedVitalityMin, mstUniversity.AppliedVitalityMax);
		intelligenceLabel.UpdateResult(mstUniversity.AppliedIntelligenceMin, mstUniversity.AppliedIntelligenceMax);
		charmLabel.UpdateResult(mstUniversity.AppliedCharmMin, mstUniversity.AppliedCharmMax);

		// All three abilities share one upper limit and one lower limit.
		vitalityLabel.UpdateUpperLimit(mstUniversity.AbilityUpperLimit);
		intelligenceLabel.UpdateUpperLimit(mstUniversity.AbilityUpperLimit);
		charmLabel.UpdateUpperLimit(mstUniversity.AbilityUpperLimit);

		vitalityLabel.UpdateLowerLimit(mstUniversity.AbilityLowerLimit);
		intelligenceLabel.UpdateLowerLimit(mstUniversity.AbilityLowerLimit);
		charmLabel.UpdateLowerLimit(mstUniversity.AbilityLowerLimit);
	}
}
