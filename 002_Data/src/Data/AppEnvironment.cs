namespace Data
{
	public class AppEnvironment
	{
		public string endpoint;
		public string assetHost;
	}
}
