/*
 * One AgTyphoon record: an id, its MstTyphoonRoute, and start and end times.
 */
namespace Data
{
	using Model;

	public class AgTyphoon
	{
		public int id;
		public MstTyphoonRoute mstTyphoonRoute;
		public GameTime startAt;
		public GameTime endAt;
	}
}
