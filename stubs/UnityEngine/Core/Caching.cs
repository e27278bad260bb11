// Stand-in for UnityEngine.Caching: the record of asset bundles that WWW.LoadFromCacheOrDownload fetched.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Caching
	{
		static readonly HashSet<string> s_Cached = new HashSet<string>();

		public static bool ready
		{
			get { return true; }
		}

		public static int expirationDelay { get; set; } = 150 * 24 * 60 * 60;

		public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;

		static string Key(string url, Hash128 hash)
		{
			var name = url;
			var q = name.IndexOf('?');
			if (q >= 0)
				name = name.Substring(0, q);
			return name.Substring(name.LastIndexOf('/') + 1) + "|" + hash;
		}

		/// <summary>
		/// The record lives only in memory and nothing is stored on disk, so a new run starts with
		/// nothing cached, unlike Unity's cache.
		/// </summary>
		public static bool IsVersionCached(string url, Hash128 hash)
		{
			lock (s_Cached)
				return s_Cached.Contains(Key(url, hash));
		}

		internal static void MarkCached(string url, Hash128 hash)
		{
			lock (s_Cached)
				s_Cached.Add(Key(url, hash));
		}

		public static bool CleanCache()
		{
			lock (s_Cached)
				s_Cached.Clear();
			return true;
		}
	}
}
