// Stands in for UnityEngine.Hash128: a 128-bit hash written as 32 hex digits.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Hash128 : IEquatable<Hash128>
	{
		uint u32_0;
		uint u32_1;
		uint u32_2;
		uint u32_3;

		public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3)
		{
			this.u32_0 = u32_0; this.u32_1 = u32_1; this.u32_2 = u32_2; this.u32_3 = u32_3;
		}

		public bool isValid { get { return u32_0 != 0 || u32_1 != 0 || u32_2 != 0 || u32_3 != 0; } }

		// Reads up to 32 hex digits; missing or bad digits count as 0.
		public static Hash128 Parse(string hashString)
		{
			var parts = new uint[4];
			if (hashString != null) {
				string s = hashString.Trim();
				for (int i = 0; i < 4; i++) {
					int start = i * 8;
					if (start >= s.Length) break;
					string chunk = s.Substring(start, Math.Min(8, s.Length - start)).PadRight(8, '0');
					uint v;
					if (uint.TryParse(chunk, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v)) parts[i] = v;
				}
			}
			return new Hash128(parts[0], parts[1], parts[2], parts[3]);
		}

		public override string ToString() { return string.Format("{0:x8}{1:x8}{2:x8}{3:x8}", u32_0, u32_1, u32_2, u32_3); }

		public static bool operator ==(Hash128 a, Hash128 b) { return a.Equals(b); }
		public static bool operator !=(Hash128 a, Hash128 b) { return !a.Equals(b); }

		public bool Equals(Hash128 other) { return u32_0 == other.u32_0 && u32_1 == other.u32_1 && u32_2 == other.u32_2 && u32_3 == other.u32_3; }
		public override bool Equals(object obj) { return obj is Hash128 && Equals((Hash128)obj); }
		public override int GetHashCode() { return (int)(u32_0 ^ u32_1 ^ u32_2 ^ u32_3); }
	}
}
