/*
 * Fills a detail panel for one business request with its name, description, star level and one row
 * per condition. Rows are deleted and rebuilt on each Initialize. A condition whose requirement
 * already has a row with the opposite IsUpper is folded into that row instead of getting a new
 * one.
 */
using System.Collections.Generic;
using UnityEngine;

public class BusinessDetail : MonoBehaviour
{
	[SerializeField] Prefab conditionContentPrefab = default;
	[SerializeField] UIGrid grid = default;
	[SerializeField] UILabel businessNameLabel = default;
	[SerializeField] UILabel descriptionLabel = default;
	[SerializeField] LevelStars businessStars = default;

	List<BusinessConditionContent> contents = new List<BusinessConditionContent>();

	public void Initialize(BusinessRequestModel model)
	{
		businessNameLabel.text = model.EvtBusinessRequest.name;
		descriptionLabel.text = model.EvtBusinessRequest.description;
		businessStars.SetSprites(model.star);

		Util.DeleteAllChildren(grid.transform);
		contents.Clear();

		int i = 0;
		foreach(var condition in model.Conditions)
		{
			// Whichever of the pair has IsUpper set is passed first, and the other is passed as
			// the paired bound: upper 50 and lower 20 reinitialize the row as (50, 20). The
			// counter still advances, so names after a merged pair skip a number.
			var oppositeContent = contents.Find(c => condition.requirement == c.Condition.requirement && c.Condition.IsUpper != condition.IsUpper);

			if(oppositeContent != null)
			{
				if(oppositeContent.Condition.IsUpper != condition.IsUpper)
				{
					if(oppositeContent.Condition.IsUpper)
					{
						oppositeContent.Initialize(oppositeContent.Condition, condition);
					}
				}

				if (oppositeContent.Condition.IsUpper != condition.IsUpper && condition.IsUpper)
				{
					oppositeContent.Initialize(condition, oppositeContent.Condition);
				}
			}
			else
			{
				var content = Util.InstantiateTo<BusinessConditionContent>(grid.gameObject, conditionContentPrefab);
				content.gameObject.name = string.Format("ConditionsItem{0:000}", i);
				content.Initialize(condition);
				contents.Add(content);
			}
			i++;
		}

		grid.Reposition();
	}
}
