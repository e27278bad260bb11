/*
 * Wraps one page of avatar results, reading the page counters live from the wrapped pager and
 * keeping its entries in its own list.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniLinq;
using UnityEngine.UI;

public class AvatarPagerModel : Model.IPaginatableModel<AvatarModel>
{
    private Data.Pager<AvatarModel> data;

    public AvatarPagerModel(Data.Pager<AvatarModel> data)
    {
        this.data = data;
        // ToList builds a new list, so Entries can be reordered or resized without touching
        // data.entries, but the avatar objects in it are shared.
        this.Entries = data.entries.Select(e => e).ToList();
    }

    public int TotalPages { get { return this.data.totalPages; } }
    public int CurrentPage { get { return this.data.currentPage; } }
    public int PerPage { get { return this.data.perPage; } }
    public List<AvatarModel> Entries { get; private set; }
}
