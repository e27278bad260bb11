/*
 * Holds one page of participation summaries. Paging numbers are read through the stored pager, and
 * Entries is rebuilt as summary models each time Update runs, which the constructor does once.
 */
using System.Linq;
using System.Collections.Generic;
using Data;
using Model;

public class ParadeParticipationSummaryPagerModel : IPaginatableModel<ParadeParticipationSummaryModel>
{
	Pager<ParadeParticipationSummary> data;
	public ParadeParticipationSummaryPagerModel(Pager<ParadeParticipationSummary> data)
	{
		Update(data);
	}

	public int TotalPages { get { return data.totalPages; } }
	public int CurrentPage { get { return data.currentPage; } }
	public int PerPage { get { return data.perPage; } }
	public List<ParadeParticipationSummaryModel> Entries { get; private set; }

	void Update(Pager<ParadeParticipationSummary> data)
	{
		this.data = data;
		Entries = data.entries.Select(e => new ParadeParticipationSummaryModel(e)).ToList();
	}
}
