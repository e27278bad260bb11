/*
 * Wraps one page of avatar search results, reading the page counters live from the wrapped pager
 * and keeping a copy of the entries list.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniLinq;
using UnityEngine.UI;

public class AvatarSearchPagerModel : Model.IPaginatableModel<AvatarSearchModel>
{
    private Data.Pager<AvatarSearchModel> data;

    public AvatarSearchPagerModel(Data.Pager<AvatarSearchModel> data)
    {
        this.data = data;
        // The list is new, but each AvatarSearchModel in it is the same object as in data.entries.
        this.Entries = data.entries.Select(e => e).ToList();
    }

    public int TotalPages { get { return this.data.totalPages; } }
    public int CurrentPage { get { return this.data.currentPage; } }
    public int PerPage { get { return this.data.perPage; } }
    public List<AvatarSearchModel> Entries { get; private set; }
}
