// Stand-in for UnityEngine.WWW: a real HTTP GET (HttpClient), or a file read for file:// URLs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient();

		readonly string m_Url;
		volatile bool m_IsDone;
		byte[] m_Bytes;
		string m_Error;
		AssetBundle m_AssetBundle;
		Hash128? m_CacheHash;

		public WWW(string url)
		{
			m_Url = url;
			Start();
		}

		WWW(string url, Hash128 hash)
		{
			m_Url = url;
			m_CacheHash = hash;
			Start();
		}

		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
		{
			return new WWW(url, hash);
		}

		public static string EscapeURL(string s)
		{
			if (s == null)
				return null;
			var sb = new StringBuilder();
			foreach (var b in Encoding.UTF8.GetBytes(s))
			{
				var c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*')
					sb.Append(c);
				else if (c == ' ')
					sb.Append('+');
				else
					sb.Append('%').Append(((int)b).ToString("x2"));
			}
			return sb.ToString();
		}

		void Start()
		{
			Uri uri;
			if (!Uri.TryCreate(m_Url, UriKind.Absolute, out uri))
			{
				Done(null, "malformed URL: " + m_Url);
				return;
			}
			if (uri.IsFile)
			{
				try
				{
					Done(File.ReadAllBytes(uri.LocalPath), null);
				}
				catch (Exception e)
				{
					Done(null, e.Message);
				}
				return;
			}
			Task.Run(async () =>
			{
				try
				{
					using (var response = await s_Client.GetAsync(uri).ConfigureAwait(false))
					{
						var body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						Done(body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
					}
				}
				catch (Exception e)
				{
					Done(null, (e.InnerException ?? e).Message);
				}
			});
		}

		void Done(byte[] bytes, string error)
		{
			m_Bytes = bytes ?? new byte[0];
			m_Error = error;
			if (error == null && m_CacheHash.HasValue)
				Caching.MarkCached(m_Url, m_CacheHash.Value);
			m_IsDone = true;
		}

		public override bool keepWaiting
		{
			get { return !m_IsDone; }
		}

		public bool isDone
		{
			get { return m_IsDone; }
		}

		public float progress
		{
			// Jumps from 0 to 1 when done; Unity reports partial progress during the download.
			get { return m_IsDone ? 1f : 0f; }
		}

		public string error
		{
			get { return m_IsDone ? m_Error : null; }
		}

		public byte[] bytes
		{
			get { return m_IsDone ? m_Bytes : new byte[0]; }
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (!m_IsDone || m_Error != null)
					return null;
				if (m_AssetBundle == null)
					m_AssetBundle = AssetBundle.FromDownload(m_Url, m_Bytes);
				return m_AssetBundle;
			}
		}

		/// <summary>
		/// Does nothing here; in Unity it aborts a download still running.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
