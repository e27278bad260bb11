/*
 * Tracks, per proposal id, whether its offer and its rejection have been shown; the lookup returns
 * the first matching row or null.
 */
using System.Linq;
using LocalDataBase;

public class ProposalRecord : SqliteRecodeBase<ProposalRecord>
{
	public int proposalId { get; set; }

	public bool showedOffer { get; set; }

	public bool showedRejected { get; set; }

	public static ProposalRecord FindByroposalId(int proposalId)
	{
		return SqliteRecodeBase<ProposalRecord>.Table().Where((ProposalRecord r) => r.proposalId == proposalId).FirstOrDefault<ProposalRecord>();
	}
}
