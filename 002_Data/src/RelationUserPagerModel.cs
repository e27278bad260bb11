/*
 * Wraps one page of relation user records, converting its entries once at construction and reading
 * page counts from the data.
 */
using Data;
using UniLinq;
using System.Collections.Generic;

public class RelationUserPagerModel : Model.IPaginatableModel<RelationUserModel>
{
    private Data.Pager<Data.RelationUser> data;
    public RelationUserPagerModel(Data.Pager<Data.RelationUser> data)
    {
        this.data = data;
        // Each entry builds its own nested FriendRequestModel when its record has one.
        this.Entries = data.entries.Select(e => new RelationUserModel(e)).ToList();
    }

    public int TotalPages { get { return data.totalPages; } }
    public int CurrentPage { get { return data.currentPage; } }
    public int PerPage { get { return data.perPage; } }
    public List<RelationUserModel> Entries { get; private set; }
}
