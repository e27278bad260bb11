// Stands in for BestHTTP's HTTPResponse: status, reason, headers (names in lower case) and body of a finished request.
using System.Collections.Generic;
using System.Text;

namespace BestHTTP
{
	public class HTTPResponse
	{
		internal HTTPResponse(int statusCode, string message, Dictionary<string, List<string>> headers, byte[] data)
		{
			StatusCode = statusCode;
			Message = message;
			Headers = headers;
			Data = data;
		}

		public int StatusCode { get; private set; }

		public string Message { get; private set; }

		public Dictionary<string, List<string>> Headers { get; private set; }

		public byte[] Data { get; internal set; }

		// 304 counts as success: the body then is the cached copy, if there is one.
		public bool IsSuccess
		{
			get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; }
		}

		public string DataAsText
		{
			get { return Data == null ? null : Encoding.UTF8.GetString(Data); }
		}

		internal string GetFirstHeaderValue(string name)
		{
			List<string> values;
			return Headers.TryGetValue(name.ToLowerInvariant(), out values) && values.Count > 0 ? values[0] : null;
		}
	}
}
