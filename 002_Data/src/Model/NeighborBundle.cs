/*
 * Builds the models for another player's home from one data bundle: the user, cleared obstacles,
 * tapped lands, nursery students, tutor, trade ship and visitors.
 */
using System.Collections.Generic;
using System.Linq;

namespace Model
{
	public class NeighborBundle
	{
		public NeighborBundle (Data.NeighborBundle data, Model.Mst mst)
		{
			User = new NeighborUserModel (data.user, mst);
			RemovedObstacles = data.removedObstacles.Select (d => new RemovedObstacle (d)).ToList ();
			TappedLands = data.tappedLands.Select (d => new TappedLandModel (d)).ToList ();
			NurseryFacilityStudents = data.nurseryFacilityStudents;
			Tutor = data.tutor;
			// Must run after User is assigned, because the ship model takes the user built above.
			TradeShip = new TradeShipModel (User, data.tradeShip);
            // Only choppers come from the data; visitors and shoppers are always empty lists, so
            // VisitorBundle holds none of them.
            var visitorBundleData = new Data.VisitorBundle();
            visitorBundleData.visitors = new List<Data.VisitingUser> ();
            visitorBundleData.shoppers = new List<Data.VisitingShopper> ();
            visitorBundleData.choppers = data.choppers;
            this.VisitorBundle = new VisitorBundle (visitorBundleData);
		}

		public NeighborUserModel User { get; private set; }
		public List<RemovedObstacle> RemovedObstacles { get; private set; }
		public List<TappedLandModel> TappedLands { get; private set; }
		public List<NurseryFacilityStudentModel> NurseryFacilityStudents { get; private set; }
		public TutorModel Tutor { get; private set; }
		public VisitorBundle VisitorBundle { get; private set; }
		public TradeShipModel TradeShip { get; private set; }
	}
}
