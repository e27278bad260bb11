/*
 * Starts the news and user-data downloads together, waits until both loaders report their progress
 * done, and checks what three of the answers filled in.
 */
using System.Collections.Generic;
using System.Linq;
using UniPromise;
using UniRx;
using Xunit;

/// <summary>
/// Job 7, home town data: the first-news and user-data downloads that the Ingame scene's load makes, all
/// at once, then the nursery.
/// </summary>
public class HomeTownDataTests
{
	[Fact]
	public void TheTownsDataArrivesInFullAndTheProgressCompletes()
	{
		GameHarness.LoadGame();
		var news = new FirstNewsDownloader(4);
		var loader = new UserDataDownloader(12);
		List<OrderModel> orders = null;
		List<Model.RemovedObstacle> obstacles = null;
		Model.VisitorBundle visitors = null;

		ServerApi.ForceConcurrent = true;
		// The nursery request is chained with Then, so it starts only once every other download
		// has finished; the three Done callbacks keep their answers for the asserts below.
		Promises.AllDone(
			news.Annoucements().AsUnit(), news.FlushPoolingPoint().AsUnit(), news.FianceAvatars().AsUnit(),
			news.NpcSpouseSchedules().Done(s => Game.User.NpcSpouseSchedules = s).AsUnit(),
			loader.RemovedObstacles().Done(o => obstacles = o).AsUnit(), loader.TappedLands().AsUnit(),
			loader.Weeds().AsUnit(), loader.Tutor().AsUnit(), loader.SchoolStudents().AsUnit(),
			loader.Orders(Game.User).Done(o => orders = o).AsUnit(), loader.ShoppingCarts().AsUnit(),
			loader.Universities().AsUnit(), loader.VisitorBundle().Done(v => visitors = v).AsUnit(),
			loader.Business(Game.User, true).AsUnit(), loader.ParadeBundle(EvtParade.Current).AsUnit())
			.Then(_ => loader.NurseryStudents().AsUnit());
		// Waits on both loaders' progress rather than on the promise chain; 5000 is the limit
		// handed to RunUntil.
		GameHarness.RunUntil(() => news.Progress.IsDone && loader.Progress.IsDone, 5000);

		Assert.Equal(3, orders.Count(o => !o.IsComplete));
		Assert.Contains(obstacles, o => o.MstObstacleId == 3);
		Assert.Empty(visitors.Shoppers);
	}
}
