// Stands in for UnityEngine.SystemInfo: facts about this machine.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string deviceModel { get { return Environment.Is64BitOperatingSystem ? "PC 64-bit" : "PC"; } }
		public static bool supportsImageEffects { get { return false; } }
		// Nothing is drawn, so there is no graphics memory.
		public static int graphicsMemorySize { get { return 0; } }

		// Stable for this machine and user: a hash of their names.
		public static string deviceUniqueIdentifier
		{
			get
			{
				using (var sha = SHA1.Create()) {
					var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
					var sb = new StringBuilder();
					foreach (var b in hash) sb.Append(b.ToString("x2"));
					return sb.ToString();
				}
			}
		}

		// In MB, from /proc/meminfo where there is one.
		public static int systemMemorySize
		{
			get
			{
				try {
					var m = Regex.Match(File.ReadAllText("/proc/meminfo"), @"MemTotal:\s+(\d+)\s*kB");
					if (m.Success) return (int)(long.Parse(m.Groups[1].Value) / 1024);
				} catch (IOException) {
				} catch (UnauthorizedAccessException) {
				}
				return 0;
			}
		}
	}
}
