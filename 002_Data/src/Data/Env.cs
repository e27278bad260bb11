/*
 * serverTime and mstRevision as strings, plus two ad on/off flags.
 */
namespace Data
{
	public class Env
	{
		public string serverTime;
		public string mstRevision;
		public bool wallAdEnabled;
		public bool videoAdEnabled;
	}
}
