/*
 * Rebuilds local proposal records from a proposal collection. Records for every sent and received
 * id are deleted first. Each proposal without a record then gets a new one, marked as shown when
 * its state is nonzero. FindOrCreate supplies the records and leaves saving to the caller.
 */
using System.Collections.Generic;
using SQLite4Unity3d;
using UniLinq;

public class ProposalStorage : BaseSQLiteStorage<ProposalRecord>
{
    public static void Restore(ProposalCollection proposals)
	{
		// Every proposal id must be non-null, since .Value throws otherwise.
		List<int> ids = new List<int>();
		ids.AddRange(from pm in proposals.Sent select pm.id.Value);
		ids.AddRange(from pm in proposals.Received select pm.id.Value);
		TableQuery<ProposalRecord> deleteRecords = ProposalRecord.Table().Where((ProposalRecord r) => ids.Contains(r.proposalId));
		foreach (ProposalRecord proposalRecord in deleteRecords)
		{
			proposalRecord.Delete();
		}
		TableQuery<int> recordIds = ProposalRecord.Table().Select((ProposalRecord r) => r.proposalId);
		foreach (ProposalModel proposalModel in proposals)
		{
			// Ids deleted above no longer match, so those proposals get new records.
			if (!recordIds.Contains(proposalModel.id.Value))
			{
				ProposalRecord newRecord = ProposalStorage.FindOrCreate(proposalModel.id.Value);
				// A nonzero state means the offer was already handled. The record is saved
				// below, so this value is persisted.
				if (proposalModel.state != 0)
				{
					newRecord.showedOffer = true;
				}
				newRecord.Save();
			}
		}
	}

	public static ProposalRecord FindOrCreate(int proposalId)
	{
		ProposalRecord proposalRecord = ProposalRecord.FindByroposalId(proposalId);
		if (proposalRecord == null)
		{
			proposalRecord = ProposalRecord.Create();
		}
		proposalRecord.proposalId = proposalId;
		return proposalRecord;
	}
}
