/*
 * Builds the message shown when a facility is locked, chosen by the category in its master data.
 */
using Model;

public class FacilityDecorator
{
	public FacilityDecorator()
	{
	}

	public static string LockedMessage(FacilityModel facility)
	{
		MstFacility mstFacility = facility.MstFacility;
		FacilityCategory category = mstFacility.Category;
		switch (category)
		{
			case FacilityCategory.Church:
			case FacilityCategory.School:
			case FacilityCategory.ShoppingCart:
			case FacilityCategory.Workshop:
			{
				// These categories show the required rank as category plus stars on one line,
				// found by the required rank level.
				return Localization.Format("FacilityLockedRankMessage", new object[] { MstRankDecorator.RankText(MstRank.FindByRankLevel(mstFacility.RequiredRankLevel), false) });
			}
			case FacilityCategory.Mountain:
			case FacilityCategory.Sea:
			case FacilityCategory.Mine:
			{
				// These categories show the required level number instead.
				return Localization.Format("FacilityLockedLevelMessage", new object[] { mstFacility.RequiredLevel });
			}
			case FacilityCategory.Harbor:
			{
				return Localization.Get("HarborFacilityLockedMessage");
			}
			default:
			{
				// Any other category returns null, not an empty string, so callers must handle
				// null.
				return null;
			}
		}
	}
}
