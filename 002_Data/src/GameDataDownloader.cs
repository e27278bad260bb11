/*
 * Downloads the game's startup data: environment, master, event, opr, ag, authentication session
 * and modernize data. The seven tags are registered with the BulkDownloader base in the
 * constructor. Each method starts one loader call and passes it, with its own tag, through
 * AddToProgress, which returns the promise the caller receives.
 */
using UniRx;
using UniPromise;
using Api;

public class GameDataDownloader : BulkDownloader
{
    private const string envTag = "Env";
    private const string mstTag = "Mst";
    private const string evtTag = "Evt";
    private const string oprTag = "Opr";
    private const string agTag = "Ag";
    private const string authenticateTag = "Authenticate";
    private const string modernizeTag = "Modernize";

    /// <summary>
    /// The array lists one tag per download method, and it is passed whole to the base constructor.
    /// </summary>
    static readonly string[] tags = new [] {
            envTag,
            mstTag,
            evtTag,
            oprTag,
            agTag,
            authenticateTag,
            modernizeTag
        };

    /// <summary>
    /// presetTotal is forwarded unchanged to the base together with the tags.
    /// </summary>
    public GameDataDownloader(int presetTotal) : base(presetTotal, tags) { }

    public Promise<Data.Env> Env()
    {
        return AddToProgress(GameApi.Environment(), envTag);
    }

    public Promise<Model.Mst> Mst(string revision)
    {
        // The master data load is the only call here that takes an argument, a revision string
        // passed straight to MstApi.Load.
        return AddToProgress(MstApi.Load(revision), mstTag);
    }

    public Promise<Model.Evt> Evt()
    {
        return AddToProgress(EvtApi.Load(), evtTag);
    }

    public Promise<Model.Opr> Opr()
    {
        return AddToProgress(OprApi.Load(), oprTag);
    }

    public Promise<Model.Ag> Ag()
    {
        return AddToProgress(AgApi.Load(), agTag);
    }

    public Promise<ApiSession> Authenticate()
    {
        // Authentication is tracked like the data loads, and it resolves to an ApiSession.
        return AddToProgress(GameApi.Authenticate(), authenticateTag);
    }

    public Promise<Model.Modernize> Modernize()
    {
        return AddToProgress(ModernizeApi.Load(), modernizeTag);
    }
}
