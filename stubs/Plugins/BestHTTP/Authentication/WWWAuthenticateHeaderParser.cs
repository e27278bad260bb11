// Stands in for BestHTTP's WWWAuthenticateHeaderParser: splits a WWW-Authenticate header into its scheme and key="value" pairs.
using System.Collections.Generic;
using System.Text;
using BestHTTP.Extensions;

namespace BestHTTP.Authentication
{
	public class WWWAuthenticateHeaderParser
	{
		// 'Digest realm="r", nonce="n"' gives Digest (no value), realm=r, nonce=n.
		public WWWAuthenticateHeaderParser(string headerValue)
		{
			Values = new List<HeaderValue>();
			var text = headerValue.Trim();
			int pos = 0;
			int space = text.IndexOf(' ');
			if (space > 0 && text.IndexOf('=') > space)
			{
				Values.Add(new HeaderValue(text.Substring(0, space), null));
				pos = space + 1;
			}
			while (pos < text.Length)
			{
				while (pos < text.Length && (text[pos] == ' ' || text[pos] == ','))
				{
					pos++;
				}
				int start = pos;
				while (pos < text.Length && text[pos] != '=' && text[pos] != ',')
				{
					pos++;
				}
				var key = text.Substring(start, pos - start).Trim();
				string value = null;
				if (pos < text.Length && text[pos] == '=')
				{
					pos++;
					var sb = new StringBuilder();
					if (pos < text.Length && text[pos] == '"')
					{
						pos++;
						while (pos < text.Length && text[pos] != '"')
						{
							if (text[pos] == '\\' && pos + 1 < text.Length)
							{
								pos++;
							}
							sb.Append(text[pos++]);
						}
						pos++;
					}
					else
					{
						while (pos < text.Length && text[pos] != ',')
						{
							sb.Append(text[pos++]);
						}
					}
					value = sb.ToString().Trim();
				}
				if (key.Length > 0)
				{
					Values.Add(new HeaderValue(key, value));
				}
			}
		}

		public List<HeaderValue> Values { get; private set; }
	}
}
