/*
 * Models one cargo slot of a balloon: its product and amount, whether it is packed, and how it was
 * helped. Rewards come from the product's master data multiplied by the amount. Pack,
 * AlchemizePack, Help, Redraw and Ready each call the cargo API. On success they update local
 * fields first and then run the caller's callback, and on a conflict they parse the server's JSON
 * message into a Conflict. Master product and item lookups are cached, and Copy clears that cache
 * when Redraw replaces the data.
 */
using System;
using UniRx;
using UniPromise;
using Newtonsoft.Json;

// メニューの交易品
public class BalloonCargoModel : BaseModel
{
    /// <summary>
    /// Shape of a server conflict message. A conflictType of "common" is handled with no state
    /// change, and any other type is treated as carrying another player's packing state.
    /// </summary>
    public struct Conflict
    {
        public bool IsCommon { get { return this.conflictType == "common"; } }
        public string conflictType;
        public string message;
        public HelpType? helpType;
        public string nickname;
        /// <summary>
        /// OnPackConflict reads helpType and point through .Value, so a non-common pack conflict
        /// must supply both, or the read throws.
        /// </summary>
        public int? point;
    }

    public enum HelpType
    {
        NoHelp,      // ヘルプなし
        FriendHelp,  // 友達ヘルプ
        GlobalHelp   // 世界中ヘルプ
    }
    public int balloonId;
    public int mstProductId;
    public int amount;
    public int point;
    public bool packed;
    public int? packedUserId;
    public string packedUserName;
    public HelpType helpType;
    public GameTime? enableAt;
    public GameTime? redrawAt;

    /// <summary>
    /// Cached master rows, loaded on first access and reset by Copy so that a redrawn product is
    /// looked up again.
    /// </summary>
    private Model.MstProduct _mstProduct;
    private Model.MstItem _mstItem;

    public BalloonCargoModel() : base() {}

    private void Copy(BalloonCargoModel model)
    {
        id = model.id;
        balloonId = model.balloonId;
        mstProductId = model.mstProductId;
        amount = model.amount;
        point = model.point;
        packed = model.packed;
        packedUserId = model.packedUserId;
        packedUserName = model.packedUserName;
        helpType = model.helpType;
        enableAt = model.enableAt;
        redrawAt = model.redrawAt;
        _mstProduct = null;
        _mstItem = null;
    }

    public int RewardPoint
    {
        get
        {
            // With no help the reward is the balloon point times the amount, for example 12 × 3 =
            // 36. A helped cargo uses the point value stored from the server instead.
            return helpType == HelpType.NoHelp
                ? MstProduct.BalloonPoint * amount
                : point;
        }
    }

    public int RewardRankPoint
    {
        get
        {
            return MstProduct.BalloonRankPoint * amount;
        }
    }

    public int RewardExp
    {
        get
        {
            return MstProduct.BalloonExpPoint * amount;
        }
    }

    public int RewardMoney
    {
        get
        {
            return MstProduct.BalloonMoney * amount;
        }
    }

    public int RequiredLevel
    {
        get
        {
            return MstProduct.BalloonRequiredLevel;
        }
    }

    public string PackedUserName
    {
        get
        {
            return packedUserName;
        }
        set
        {
            packedUserName = value;
        }
    }

    public bool IsPacked
    {
        get
        {
            return packed;
        }
    }

    public bool IsHelped
    {
        get
        {
            return packed && helpType != HelpType.NoHelp;
        }
    }

    public Model.MstProduct MstProduct
    {
        get
        {
            if (_mstProduct == null)
            {
                _mstProduct = Model.MstProduct.FindById(mstProductId);
            }
            return _mstProduct;
        }
    }

    public Model.MstItem MstItem
    {
        get
        {
            if (_mstItem == null)
            {
                // The item is found through the product's ProductId, so reading MstItem also loads
                // MstProduct.
                _mstItem = Model.MstItem.FindById(MstProduct.ProductId);
            }
            return _mstItem;
        }
    }

    public bool IsEnable
    {
        get {
            // A null enableAt counts as enabled; otherwise the time must be strictly earlier than
            // now.
            return enableAt == null || enableAt < GameTime.Now;
        }
    }

    public void Pack(bool isHome, Action<BalloonModel.Point> onSuccess, Action<Conflict> onConflict)
    {
        // These are two chained Done handlers, so packed is already true when onSuccess runs.
        Api.BalloonCargoApi.Pack(this, isHome).Done(
            point =>
            {
                packed = true;
            }
        ).Done(
            point =>
            {
                onSuccess(point);
            }
        ).Conflict(msg =>
        {
            var conflict = ParseConflict(msg);
            // Local state is updated from the conflict before onConflict sees it, so the callback
            // reads the other player's packing.
            OnPackConflict(conflict);
            onConflict(conflict);
        });
    }

    public void AlchemizePack(bool isHome, Action<BalloonModel.Point> onSuccess, Action<Conflict> onConflict)
    {
        // Same flow as Pack, but through the alchemize endpoint.
        Api.BalloonCargoApi.AlchemizePack(this, isHome).Done(
            point =>
            {
                packed = true;
            }
        ).Done(
            point =>
            {
                onSuccess(point);
            }
        ).Conflict(msg =>
        {
            var conflict = ParseConflict(msg);
            OnPackConflict(conflict);
            onConflict(conflict);
        });
    }

    public void Help(HelpType help, Action onSuccess, Action<Conflict> onConflict)
    {
        Api.BalloonCargoApi.Help(this, help).Done(
            _ =>
            {
                // helpType changes before onSuccess runs.
                helpType = help;
            }
        ).Done(
            _ =>
            {
                onSuccess();
            }
        ).Conflict(
            msg =>
            {
                var conflict = ParseConflict(msg);
                // A non-common help conflict means someone else already packed this cargo, so it
                // is marked packed under their name.
                if (!conflict.IsCommon)
                {
                    packed = true;
                    packedUserName = conflict.nickname;
                }
                onConflict(conflict);
            }
        );
    }

    public void Redraw(Action onSuccess, Action<string> onConflict)
    {
        Api.BalloonCargoApi.Redraw(this).Done(
            model =>
            {
                // Copy takes every field from the cargo the server returned, including id and
                // product, and drops the cached master rows.
                Copy(model);
            }
        ).Done(
            model =>
            {
                onSuccess();
            }
        ).Conflict(
            msg =>
            {
                onConflict(ParseConflict(msg).message);
            }
        );
    }

    public void Ready(Action onSuccess, Action<string> onConflict)
    {
        // enableAt is set locally before the request is sent, and neither handler here sets it
        // back.
        enableAt = GameTime.Now;
        Api.BalloonCargoApi.Ready(this).Done(
            _ =>
            {
                onSuccess();
            }
        ).Conflict(
            msg =>
            {
                onConflict(ParseConflict(msg).message);
            }
        );
    }

    private static Conflict ParseConflict(string str)
    {
        // JsonConvert maps the JSON fields onto Conflict, and invalid JSON throws inside the
        // conflict handler that called it.
        return JsonConvert.DeserializeObject<Conflict>(str);
    }

    private void OnPackConflict(Conflict conflict)
    {
        if (conflict.IsCommon)
        {
            return;
        }
        helpType = conflict.helpType.Value;
        packedUserName = conflict.nickname;
        point = conflict.point.Value;
        // packed follows whether the conflict named a packer, so an empty nickname leaves the
        // cargo unpacked even though helpType and point were still copied.
        packed = conflict.nickname != string.Empty;
    }
}
