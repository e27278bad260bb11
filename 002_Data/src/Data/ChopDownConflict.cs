/*
 * A record of two strings, a nickname and a message.
 */
namespace Data
{
	public class ChopDownConflict
	{
		public string nickname;
		public string message;
	}
}
