/*
 * Read-only wrappers for paged nursery praise summaries. NurseryPraisePagerModel wraps one page,
 * exposes its paging numbers, and converts each entry into a NurseryPraiseSummaryModel once, at
 * construction. The summary model's static Index, Show and ReceiveReward pass straight through to
 * NurseryPraiseSummaryApi, which already returns the model types.
 */
using Data;
using UniLinq;
using System.Collections.Generic;

public class NurseryPraisePagerModel : Model.IPaginatableModel<NurseryPraiseSummaryModel> {
	private Data.Pager<Data.NurseryPraiseSummary> data;

	public NurseryPraisePagerModel(Data.Pager<Data.NurseryPraiseSummary> data) {
		this.data = data;
		// Entries is built only here, so later changes to data.entries do not show up in it.
		this.Entries = data.entries.Select(e => new NurseryPraiseSummaryModel(e)).ToList();
	}

	public int TotalPages {
		get { return data.totalPages; }
	}

	public int CurrentPage {
		get { return data.currentPage; }
	}

	public int PerPage {
		get { return data.perPage; }
	}

	public List<NurseryPraiseSummaryModel> Entries { get; private set; }

	/// <summary>
	/// Both id lists are rebuilt from Entries on every read and keep entry order, so their indexes
	/// line up with Entries.
	/// </summary>
	public List<int> SummaryIds {
		get { return Entries.Select(e => e.Id).ToList(); }
	}
	
	public List<int> PraiserIds {
		get { return Entries.Select(e => e.UserId).ToList(); }
	}
	
	
}

public class NurseryPraiseSummaryModel : Model.IIdentifiedModel
{
	public NurseryPraiseSummaryModel(Data.NurseryPraiseSummary data) {
		this.data = data;
	}

	public int Id {
		get { return data.id; }
	}
	public int UserId {
		get { return data.userId; }
	}
	public string UserNickname {
		get { return data.userNickname; }
	}
	public int PraiseCount {
		get { return data.praiseCount; }
	}
	public int GodPoint {
		get { return data.godPoint; }
	}
	public int ExpPoint {
		get { return data.expPoint; }
	}
	public int Vitality {
		get { return data.vitality; }
	}
	public int Intelligence {
		get { return data.intelligence; }
	}
	public int Charm {
		get { return data.charm; }
	}
	public GameTime ExpiresAt {
		get { return data.expiresAt; }
	}
	public List<Data.NurseryPraiseDetail> Details {
		get { return data.details; }
	}

	public AvatarModel HeadAvatar {
		get { return data.headAvatar; }
	}

	public static UniPromise.Promise<NurseryPraisePagerModel> Index(bool received, int page) {
		return Api.NurseryPraiseSummaryApi.Index(received, page);
	}

	public static UniPromise.Promise<NurseryPraiseSummaryModel> Show(int id) {
		return Api.NurseryPraiseSummaryApi.Show(id);
	}

  	/// <summary>
  	/// Takes a list of summary ids, such as SummaryIds from a pager, and yields a single summary
  	/// model.
  	/// </summary>
  	public static UniPromise.Promise<NurseryPraiseSummaryModel> ReceiveReward(List<int> ids) {
		return Api.NurseryPraiseSummaryApi.ReceiveReward(ids);
	}

	private Data.NurseryPraiseSummary data;
}
