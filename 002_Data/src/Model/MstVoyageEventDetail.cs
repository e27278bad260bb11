/*
 * Read-only wrapper over a voyage event record: its id, its name, a general asset path and a world
 * map asset path.
 */
namespace Model
{
	public class MstVoyageEventDetail : IIdentifiedModel
	{
		Data.MstVoyageEventDetail data;

		public MstVoyageEventDetail(Data.MstVoyageEventDetail data)
		{
			this.data = data;
		}

		public int Id
		{
			get
			{
				return data.id;
			}
		}

		public string Name
		{
			get
			{
				return data.name;
			}
		}

		public string AssetPath
		{
			get
			{
				return data.assetPath;
			}
		}
		public string WorldMapAssetPath
		{
			get
			{
				return data.worldMapAssetPath;
			}
		}
	}
}
