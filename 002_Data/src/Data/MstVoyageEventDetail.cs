/*
 * A voyage event detail: id, name, and asset paths for scene and world map.
 */
namespace Data
{
	public class MstVoyageEventDetail
	{
		public int id;
		public string name;
		public string assetPath;
		public string worldMapAssetPath;
	}
}
