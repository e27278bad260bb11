/*
 * A typhoon route given by three x/y points plus minimum and maximum radius.
 */
namespace Data
{
	using Model;

	public class MstTyphoonRoute
	{
		public int id;
		public int x1;
		public int y1;
		public int x2;
		public int y2;
		public int x3;
		public int y3;
		public int minRadius;
		public int maxRadius;
	}
}
