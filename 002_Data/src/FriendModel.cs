/*
 * Wraps one Data.Friend record in read-only properties, building its FriendUserModel once at
 * construction. Static and instance methods forward to FriendApi or BookmarkApi and return their
 * promises; Bookmarks converts each returned record into a new FriendModel. A static table maps
 * rank categories to bookmark limits.
 */
using System.Collections.Generic;
using Data;
using Api;
using UniRx;
using UniRx.Triggers;
using UniLinq;

public class FriendModel : Model.IIdentifiedModel
{
    private Data.Friend data;

    /// <summary>
    /// Limits rise by one per category, from 5 for Under to 20 for King; indexing with a category
    /// not listed here throws KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<Model.MstRank.Categories, int> BOOKMARK_LIMIT_BY_RANK_CATEGORY = new Dictionary<Model.MstRank.Categories, int>{
        { Model.MstRank.Categories.Under,     5 },
        { Model.MstRank.Categories.Lower,     6 },
        { Model.MstRank.Categories.Middle,    7 },
        { Model.MstRank.Categories.Upper,     8 },
        { Model.MstRank.Categories.Rich,      9 },
        { Model.MstRank.Categories.Viscount, 10 },
        { Model.MstRank.Categories.Earl,     11 },
        { Model.MstRank.Categories.Wildgraf, 12 },
        { Model.MstRank.Categories.Waldgraf, 13 },
        { Model.MstRank.Categories.Raugraf,  14 },
        { Model.MstRank.Categories.Landgraf, 15 },
        { Model.MstRank.Categories.Burggraf, 16 },
        { Model.MstRank.Categories.Altgraf,  17 },
        { Model.MstRank.Categories.Reichsgraf,18},
        { Model.MstRank.Categories.Royal,    19 },
        { Model.MstRank.Categories.King,     20 },
    };

    /// <summary>
    /// data and data.user must be present, since the user model is built here.
    /// </summary>
    public FriendModel(Data.Friend data)
    {
        this.data = data;
        this.User = new FriendUserModel(data.user);
    }
    public int                  Id { get { return data.id; } }
    public FriendCategory    Category { get { return data.category; } }
    public FriendUserModel        User { get; private set; }
    public int          SentAvatarCount { get { return data.sentAvatarCount; } }
    public int      ReceivedAvatarCount { get { return data.receivedAvatarCount; } }
    /// <summary>
    /// True only for the game category; every other category yields false.
    /// </summary>
    public bool                 IsGame { get { return data.category == FriendCategory.game; } }
    
    /// <summary>
    /// Always reads the Raugraf entry, so the value is 14 regardless of any user's rank.
    /// </summary>
    public static int BookmarkCountMax { get { return FriendModel.BOOKMARK_LIMIT_BY_RANK_CATEGORY[Model.MstRank.Categories.Raugraf]; } }

    public UniPromise.Promise<AvatarPagerModel> SentAvatars(int page)
    {
        return FriendApi.SentAvatars(this, page);
    }
    public UniPromise.Promise<AvatarPagerModel> ReceivedAvatars(int page)
    {
        return FriendApi.ReceivedAvatars(this, page);
    }
    public static UniPromise.Promise<FriendUserModel> Search(string userCode)
    {
        return FriendApi.Search(userCode);
    }
    public static UniPromise.Promise<FriendPagerModel> RealUsers(int page, List<int> rankCategories, string sort, bool isDesc, string searchName)
    {
        return FriendApi.RealUsers(page, rankCategories, sort, isDesc, searchName);
    }
    public static UniPromise.Promise<FriendPagerModel> GameUsers(int page, List<int> rankCategories, string sort, bool isDesc, string searchName)
    {
        return FriendApi.GameUsers(page, rankCategories, sort, isDesc, searchName);
    }
    public static UniPromise.Promise<List<FriendModel>> Bookmarks()
    {
        // The promise's Select maps the whole list, wrapping each record in its own FriendModel.
        return BookmarkApi.Index()
            .Select(l => l.Select(d => new FriendModel(d)).ToList());
    }
    public static UniPromise.Promise<RelationUserPagerModel> RelationUsers(int page)
    {
        return FriendApi.RelationUsers(page);
    }
    public static UniPromise.Promise<UniRx.Unit> Delete(int friendId)
    {
        return FriendApi.Delete(friendId);
    }
    public static UniPromise.Promise<FriendPopularity> Popularity () 
    {
        return FriendApi.Popularity();
    }

}
