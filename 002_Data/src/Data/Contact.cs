/*
 * Holds one string, code, and nothing else.
 */
namespace Data
{
	public class Contact
	{
		public string code;
	}
}
