/*
 * A value-type struct, so assigning it copies both strings: endpoint and assetHost.
 */
namespace Data
{
	public struct AppEnvironment
	{
		public string endpoint;
		public string assetHost;
	}
}
