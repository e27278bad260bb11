/*
 * Downloads the player's per-user data on load, from obstacles and lands to business and parade
 * state. Twelve tags are registered with the BulkDownloader base. Each method starts one load and
 * passes it, with its matching tag, through AddToProgress. Some calls convert raw api records into
 * models before tracking, and others need the user, a home flag or an event parade from the
 * caller.
 */
using System.Collections.Generic;
using UniRx;
using UniPromise;
using UniLinq;

using Api;

public class UserDataDownloader : BulkDownloader
{
    private const string removedObstaclesTag = "RemovedObstacles";
    private const string tappedLandsTag = "TappedLands";
    private const string weedsTag = "Weeds";
    private const string tutorTag = "Tutor";
    private const string schoolStudentsTag = "SchoolStudents";
    private const string ordersTag = "Orders";
    private const string shoppingCartsTag = "ShoppingCarts";
    private const string universitiesTag = "Universities";
    private const string visitorBundleTag = "VisitorBundle";
    private const string nurseryStudentsTag = "NurseryStudents";
    private const string businessTag = "Business";
    private const string paradeBundleTag = "ParadeBundle";

    /// <summary>
    /// The array holds twelve tags, one for each download method below, and is passed to the base
    /// constructor.
    /// </summary>
    static readonly string[] tags = new [] {
            removedObstaclesTag,
            tappedLandsTag,
            weedsTag,
            tutorTag,
            schoolStudentsTag,
            ordersTag,
            shoppingCartsTag,
            universitiesTag,
            visitorBundleTag,
            nurseryStudentsTag,
            businessTag,
            paradeBundleTag
        };

    /// <summary>
    /// presetTotal is passed through to the base together with the tag array.
    /// </summary>
    public UserDataDownloader(int presetTotal) : base(presetTotal, tags) { }

    public Promise<List<Model.RemovedObstacle>> RemovedObstacles()
    {
        return AddToProgress(Model.RemovedObstacle.All(), removedObstaclesTag);
    }

    public Promise<List<TappedLandModel>> TappedLands()
    {
        // UniLinq's Select and ToList turn each raw record into a TappedLandModel. An empty reply
        // becomes an empty list.
        return AddToProgress(TappedLandApi.Index().Select(l => l.Select(d => new TappedLandModel(d)).ToList()), tappedLandsTag);
    }

    public Promise<List<WeedModel>> Weeds()
    {
        // Weeds are converted the same way as tapped lands, with one WeedModel per raw record.
        return AddToProgress(WeedApi.Index().Select(l => l.Select(d => new WeedModel(d)).ToList()), weedsTag);
    }

    public Promise<TutorLesson> Tutor()
    {
        // The generic argument is written out here, where its siblings leave it to inference.
        return AddToProgress<TutorLesson>(TutorApi.Index(), tutorTag);
    }

    public Promise<SchoolFacilityStudentModel[]> SchoolStudents()
    {
        return AddToProgress(SchoolApi.Students(), schoolStudentsTag);
    }

    public Promise<List<OrderModel>> Orders(UserModel user)
    {
        // Orders are loaded through OrderModel.Bundle for the given user and not through an Api
        // class.
        return AddToProgress(OrderModel.Bundle(user), ordersTag);
    }

    public Promise<ShoppingCartModel[]> ShoppingCarts()
    {
        return AddToProgress(ShoppingCartApi.Index(), shoppingCartsTag);
    }

    public Promise<UniversityCollection> Universities()
    {
        return AddToProgress(UniversityApi.Index(), universitiesTag);
    }

    public Promise<Model.VisitorBundle> VisitorBundle()
    {
        // The raw bundle reply is wrapped in a Model.VisitorBundle before tracking.
        return AddToProgress(UserApi.VisitorBundle().Select(d => new Model.VisitorBundle(d)), visitorBundleTag);
    }

    public Promise<List<NurseryFacilityStudentModel>> NurseryStudents()
    {
        return AddToProgress(NurseryApi.Index(), nurseryStudentsTag);
    }

    public Promise<BusinessModel> Business(UserModel user, bool isHome)
    {
        // BusinessModel.LoadOrCreate gets both the user and isHome. The tracked promise resolves
        // to the resulting BusinessModel.
        return AddToProgress(BusinessModel.LoadOrCreate(user, isHome), businessTag);
    }

    public Promise<ParadeBundleModel> ParadeBundle(EvtParade evtParade)
    {
        // The parade bundle is loaded for the EvtParade the caller supplies.
        return AddToProgress(ParadeBundleModel.Show(evtParade), paradeBundleTag);
    }
}
