
/// <summary>
/// Maps a ParadeMemberComparer's state to display values: its current key becomes a noble type and
/// its current sub-key becomes a localized label. Both methods only read the comparer.
/// </summary>
public class ParadeComparerDecorator
{
	public static ParadeNobleType NobleType(ParadeMemberComparer comparer)
	{
		switch(comparer.CurrentKey)
		{
		case 				ParadeMemberComparer.Key.Minister:	return ParadeNobleType.Minister;
		case					ParadeMemberComparer.Key.Princess:	return ParadeNobleType.Princess;
		case						ParadeMemberComparer.Key.Prince:	return ParadeNobleType.Prince;
		case						 ParadeMemberComparer.Key.Prince2:	return ParadeNobleType.Prince2;
		case					  ParadeMemberComparer.Key.Queen:	return ParadeNobleType.Queen;
		case						ParadeMemberComparer.Key.King:		return ParadeNobleType.King;
		// Any key not listed here falls back to Minister, so the result is never left unset.
		default:												return ParadeNobleType.Minister;
		}
	}

	public static string SubKey(ParadeMemberComparer comparer)
	{

		// Each sub-key has its own localization entry under the "ParadeComparer.SubKey." prefix.
		switch(comparer.CurrentSubKey)
		{
		case							ParadeMemberComparer.SubKey.Recommend:		return Localization.Get("ParadeComparer.SubKey.Recommend");
		case							  ParadeMemberComparer.SubKey.Hospitality:	return Localization.Get("ParadeComparer.SubKey.Hospitality");
		case							   ParadeMemberComparer.SubKey.Persuade:		return Localization.Get("ParadeComparer.SubKey.Persuade");
		case						   ParadeMemberComparer.SubKey.Negotiation:	return Localization.Get("ParadeComparer.SubKey.Negotiation");
		case							   ParadeMemberComparer.SubKey.Enticement:		return Localization.Get("ParadeComparer.SubKey.Enticement");
		case						 ParadeMemberComparer.SubKey.Inveigle:			return Localization.Get("ParadeComparer.SubKey.Inveigle");
		// An unlisted sub-key gives an empty string and does no localization lookup.
		default:															return string.Empty;
		}
	}
}
