/*
 * Everything loaded for visiting a neighbour: the user, removed obstacles, tapped lands, nursery
 * students, tutor, choppers and trade ship.
 */
namespace Data
{
	using System.Collections.Generic;

	public class NeighborBundle
	{
		public NeighborUser user;
		public List<RemovedObstacle> removedObstacles;
		public List<TappedLand> tappedLands;
		public List<NurseryFacilityStudentModel> nurseryFacilityStudents;
		public TutorModel tutor;
		public List<Chopper> choppers;
		public TradeShip tradeShip;
	}
}
