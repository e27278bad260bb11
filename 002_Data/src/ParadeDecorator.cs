
/// <summary>
/// Builds a color-tagged "count/required" string for a parade's total count.
/// </summary>
public class ParadeDecorator
{
	public static string TotalCount(EvtParade evt, ParadeSummaryModel summary, string baseColorCode = "000000")
	{
		string result = string.Empty;
		// The count turns C30000 only while below the required minimum; e.g. 3 of 5 gives
		// "[C30000]3[-][000000]/5[-]".
		if (evt.minimumAverageRankingCount > summary.TotalCount) {
			result += string.Format("[C30000]{0}[-]", summary.TotalCount);
		} else {
			result += string.Format("[{0}]{1}[-]", baseColorCode, summary.TotalCount);
		}
		result += string.Format("[{0}]/{1}[-]", baseColorCode, evt.minimumAverageRankingCount);
		return result;
	}
}
