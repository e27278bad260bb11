// Stands in for BestHTTP's HeaderValue: one key, with its value if it has one, of a parsed header.
namespace BestHTTP.Extensions
{
	public class HeaderValue
	{
		public HeaderValue(string key, string value)
		{
			Key = key;
			Value = value;
		}

		public string Key { get; private set; }

		public string Value { get; private set; }
	}
}
