/*
 * Wraps one page of Data.Friend records for paging. Entries are converted to FriendModel once at
 * construction; page counts are read straight from the data.
 */
using Data;
using UniLinq;
using System.Collections.Generic;

public class FriendPagerModel : Model.IPaginatableModel<FriendModel>
{
    private Data.Pager<Data.Friend> data;
    public FriendPagerModel(Data.Pager<Data.Friend> data)
    {
        this.data = data;
        // Requires data.entries to be non-null; an empty page gives an empty list.
        this.Entries = data.entries.Select(e => new FriendModel(e)).ToList();
    }

    public int TotalPages { get { return data.totalPages; } }
    public int CurrentPage { get { return data.currentPage; } }
    public int PerPage { get { return data.perPage; } }
    public List<FriendModel> Entries { get; private set; }
}
