// Stands in for BestHTTP's HTTPCacheService: GET answers kept on disk with their validators, asked for again conditionally (a 304 gets the kept body).
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace BestHTTP.Caching
{
	public static class HTTPCacheService
	{
		static readonly object sync = new object();

		public static void BeginMaintainence(HTTPCacheMaintananceParams maintananceParam)
		{
			ThreadPool.QueueUserWorkItem(_ => Maintain(maintananceParam));
		}

		public static void BeginClear()
		{
			ThreadPool.QueueUserWorkItem(_ =>
			{
				lock (sync)
				{
					var folder = Folder;
					if (Directory.Exists(folder))
					{
						Directory.Delete(folder, true);
					}
				}
			});
		}

		static string Folder
		{
			get { return Path.Combine(HTTPManager.GetRootCacheFolder(), "HTTPCache"); }
		}

		// Drops entries older than DeleteOlder, then the least recently used until the rest fit MaxCacheSize.
		static void Maintain(HTTPCacheMaintananceParams p)
		{
			lock (sync)
			{
				var folder = Folder;
				if (!Directory.Exists(folder))
				{
					return;
				}
				var now = DateTime.UtcNow;
				var entries = new DirectoryInfo(folder).GetFiles("*.body").OrderBy(f => f.LastWriteTimeUtc).ToList();
				foreach (var f in entries.Where(f => now - f.LastWriteTimeUtc > p.DeleteOlder).ToList())
				{
					Delete(f);
					entries.Remove(f);
				}
				var size = (ulong)entries.Sum(f => f.Length);
				foreach (var f in entries)
				{
					if (size <= p.MaxCacheSize)
					{
						break;
					}
					size -= (ulong)f.Length;
					Delete(f);
				}
			}
		}

		static void Delete(FileInfo body)
		{
			body.Delete();
			File.Delete(Path.ChangeExtension(body.FullName, ".meta"));
		}

		static string PathOf(Uri uri)
		{
			using (var sha = SHA1.Create())
			{
				var name = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(uri.ToString())).Select(b => b.ToString("x2")));
				return Path.Combine(Folder, name);
			}
		}

		/// <summary>
		/// This stub asks the server again on every hit; BestHTTP serves an entry whose expiry is
		/// still ahead straight from the cache, with no request.
		/// </summary>
		internal static CacheEntry Load(Uri uri)
		{
			lock (sync)
			{
				var path = PathOf(uri);
				if (!File.Exists(path + ".body") || !File.Exists(path + ".meta"))
				{
					return null;
				}
				var meta = File.ReadAllLines(path + ".meta");
				// Touched, so maintenance keeps what is still in use.
				File.SetLastWriteTimeUtc(path + ".body", DateTime.UtcNow);
				return new CacheEntry
				{
					ETag = meta.Length > 0 && meta[0].Length > 0 ? meta[0] : null,
					LastModified = meta.Length > 1 && meta[1].Length > 0 ? meta[1] : null,
					Body = File.ReadAllBytes(path + ".body"),
				};
			}
		}

		// Kept only when the server gave a validator to ask with.
		internal static void Store(Uri uri, HTTPResponse response)
		{
			// This stub does not read Cache-Control, so an answer marked no-store is kept as well;
			// BestHTTP does not cache such answers.
			var etag = response.GetFirstHeaderValue("etag");
			var lastModified = response.GetFirstHeaderValue("last-modified");
			if (etag == null && lastModified == null)
			{
				return;
			}
			lock (sync)
			{
				Directory.CreateDirectory(Folder);
				var path = PathOf(uri);
				File.WriteAllBytes(path + ".body", response.Data ?? new byte[0]);
				File.WriteAllLines(path + ".meta", new[] { etag ?? "", lastModified ?? "" });
			}
		}

		internal class CacheEntry
		{
			public string ETag;
			public string LastModified;
			public byte[] Body;

			public void AddConditions(HttpRequestMessage message)
			{
				if (ETag != null)
				{
					message.Headers.TryAddWithoutValidation("If-None-Match", ETag);
				}
				if (LastModified != null)
				{
					message.Headers.TryAddWithoutValidation("If-Modified-Since", LastModified);
				}
			}
		}
	}

	public sealed class HTTPCacheMaintananceParams
	{
		public HTTPCacheMaintananceParams(TimeSpan deleteOlder, ulong maxCacheSize)
		{
			DeleteOlder = deleteOlder;
			MaxCacheSize = maxCacheSize;
		}

		public TimeSpan DeleteOlder { get; private set; }

		public ulong MaxCacheSize { get; private set; }
	}
}
