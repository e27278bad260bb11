/*
 * Wraps one page of friend request records, converting its entries once at construction and
 * reading page counts from the data.
 */
using Data;
using UniLinq;
using System.Collections.Generic;

public class FriendRequestPagerModel : Model.IPaginatableModel<FriendRequestModel>
{
    private Data.Pager<Data.FriendRequest> data;
    public FriendRequestPagerModel(Data.Pager<Data.FriendRequest> data)
    {
        this.data = data;
        // The single-argument constructor is used, so each entry's user is a plain
        // FriendUserModel.
        this.Entries = data.entries.Select(e => new FriendRequestModel(e)).ToList();
    }

    public int TotalPages { get { return data.totalPages; } }
    public int CurrentPage { get { return data.currentPage; } }
    public int PerPage { get { return data.perPage; } }
    public List<FriendRequestModel> Entries { get; private set; }
}
