// Stands in for UnityEngine.Texture2D: a size and pixels kept in memory, read from and written to PNG.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		// Row by row from the bottom, as Unity keeps them.
		Color32[] m_Pixels;

		internal Texture2D()
		{
			format = TextureFormat.RGBA32;
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		/// <summary>
		/// mipmap is ignored and no mip levels are kept, while Unity builds a mip chain when it is
		/// true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.format = format;
			Resize(width, height);
		}

		public TextureFormat format { get; private set; }

		void Resize(int w, int h)
		{
			base.width = Math.Max(0, w);
			base.height = Math.Max(0, h);
			m_Pixels = new Color32[base.width * base.height];
		}

		Color32[] Pixels
		{
			get
			{
				if (m_Pixels == null || m_Pixels.Length != width * height) m_Pixels = new Color32[width * height];
				return m_Pixels;
			}
		}

		// The pixels are already where they are read from.
		public void Apply() { }

		// Copies from RenderTexture.active, which holds nothing drawn: the area becomes clear.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			var pixels = Pixels;
			int w = (int)source.width, h = (int)source.height;
			for (int y = 0; y < h; y++) {
				int ty = destY + y;
				if (ty < 0 || ty >= height) continue;
				for (int x = 0; x < w; x++) {
					int tx = destX + x;
					if (tx < 0 || tx >= width) continue;
					pixels[ty * width + tx] = new Color32(0, 0, 0, 0);
				}
			}
		}

		// Places the textures side by side in this one, which grows to a power of two up to 2048 a side, and
		// gives each one's place in UV units, in the order given.
		public Rect[] PackTextures(Texture2D[] textures, int padding)
		{
			return PackTextures(textures, padding, 2048);
		}

		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
		{
			int n = textures.Length;
			var order = new int[n];
			for (int i = 0; i < n; i++) order[i] = i;
			Array.Sort(order, (a, b) => Height(textures[b]).CompareTo(Height(textures[a])));
			int size = 1;
			int[] px = new int[n], py = new int[n];
			while (!Shelve(textures, order, padding, size, px, py) && size < maximumAtlasSize) size *= 2;
			float scale = 1f;
			if (!Shelve(textures, order, padding, size, px, py)) {
				// Too big: laid out at a larger size and scaled down, as Unity shrinks what does not fit.
				int big = size;
				while (!Shelve(textures, order, padding, big, px, py)) big *= 2;
				scale = (float)size / big;
			}
			format = TextureFormat.ARGB32;
			Resize(size, size);
			var rects = new Rect[n];
			for (int i = 0; i < n; i++) {
				var t = textures[i];
				int w = Width(t), h = Height(t);
				// Textures that had to be scaled down are not copied, so the atlas stays clear
				// where they go, while Unity copies their shrunk pixels in.
				if (scale == 1f && t != null) Blit(t, px[i], py[i]);
				rects[i] = new Rect(px[i] * scale / size, py[i] * scale / size, w * scale / size, h * scale / size);
			}
			return rects;
		}

		static int Width(Texture2D t) { return t != null ? t.width : 0; }
		static int Height(Texture2D t) { return t != null ? t.height : 0; }

		// Rows of textures, tallest first; false if they do not fit in size x size.
		static bool Shelve(Texture2D[] textures, int[] order, int padding, int size, int[] px, int[] py)
		{
			int x = 0, y = 0, rowHeight = 0;
			foreach (int i in order) {
				int w = Width(textures[i]), h = Height(textures[i]);
				if (w > size || h > size) return false;
				if (x + w > size) {
					x = 0;
					y += rowHeight + padding;
					rowHeight = 0;
				}
				if (y + h > size) return false;
				px[i] = x;
				py[i] = y;
				x += w + padding;
				rowHeight = Math.Max(rowHeight, h);
			}
			return true;
		}

		void Blit(Texture2D source, int dx, int dy)
		{
			var src = source.Pixels;
			var dst = Pixels;
			for (int y = 0; y < source.height; y++) {
				Array.Copy(src, y * source.width, dst, (dy + y) * width + dx, source.width);
			}
		}

		// ---- PNG ----

		static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		public byte[] EncodeToPNG()
		{
			bool alpha = format != TextureFormat.RGB24;
			var raw = new MemoryStream();
			var pixels = Pixels;
			for (int y = height - 1; y >= 0; y--) {
				raw.WriteByte(0);
				for (int x = 0; x < width; x++) {
					var c = pixels[y * width + x];
					raw.WriteByte(c.r);
					raw.WriteByte(c.g);
					raw.WriteByte(c.b);
					if (alpha) raw.WriteByte(c.a);
				}
			}
			var png = new MemoryStream();
			png.Write(PngSignature, 0, PngSignature.Length);
			var header = new byte[13];
			WriteBigEndian(header, 0, (uint)width);
			WriteBigEndian(header, 4, (uint)height);
			header[8] = 8;
			header[9] = (byte)(alpha ? 6 : 2);
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", Zlib(raw.ToArray()));
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		public bool LoadImage(byte[] data) { return LoadImage(data, false); }

		// Takes the image's size and, for an 8-bit PNG, its pixels; an image of another kind (JPEG) gives its
		// size with blank pixels. False if the data is no image.
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			// markNonReadable is ignored and the pixels stay readable, while Unity drops its
			// readable copy of the pixels when it is true.
			if (data == null) return false;
			if (data.Length > 8 && StartsWith(data, PngSignature)) return LoadPng(data);
			int w, h;
			if (JpegSize(data, out w, out h)) {
				format = TextureFormat.RGB24;
				Resize(w, h);
				return true;
			}
			return false;
		}

		bool LoadPng(byte[] data)
		{
			int w = 0, h = 0, depth = 0, colorType = 0, interlace = 0;
			byte[] palette = null, paletteAlpha = null;
			var idat = new MemoryStream();
			int pos = 8;
			while (pos + 8 <= data.Length) {
				int len = (int)ReadBigEndian(data, pos);
				string type = Encoding.ASCII.GetString(data, pos + 4, 4);
				int body = pos + 8;
				if (len < 0 || body + len > data.Length) return false;
				if (type == "IHDR") {
					w = (int)ReadBigEndian(data, body);
					h = (int)ReadBigEndian(data, body + 4);
					depth = data[body + 8];
					colorType = data[body + 9];
					interlace = data[body + 12];
				} else if (type == "PLTE") {
					palette = new byte[len];
					Array.Copy(data, body, palette, 0, len);
				} else if (type == "tRNS") {
					paletteAlpha = new byte[len];
					Array.Copy(data, body, paletteAlpha, 0, len);
				} else if (type == "IDAT") {
					idat.Write(data, body, len);
				} else if (type == "IEND") {
					break;
				}
				pos = body + len + 4;
			}
			if (w <= 0 || h <= 0) return false;
			format = colorType == 2 ? TextureFormat.RGB24 : TextureFormat.RGBA32;
			Resize(w, h);
			int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 3 ? 1 : colorType == 4 ? 2 : 4;
			// PNGs of other bit depths, or interlaced ones, get their size with blank pixels here,
			// while Unity decodes their pixels.
			if (depth != 8 || interlace != 0 || idat.Length < 2) return true;
			int stride = w * channels;
			var raw = new byte[(stride + 1) * h];
			using (var inflate = new DeflateStream(new MemoryStream(idat.ToArray(), 2, (int)idat.Length - 2), CompressionMode.Decompress)) {
				int read = 0, got;
				while (read < raw.Length && (got = inflate.Read(raw, read, raw.Length - read)) > 0) read += got;
			}
			var prev = new byte[stride];
			var line = new byte[stride];
			var pixels = Pixels;
			for (int row = 0; row < h; row++) {
				int filter = raw[row * (stride + 1)];
				Array.Copy(raw, row * (stride + 1) + 1, line, 0, stride);
				Unfilter(filter, line, prev, channels);
				int y = h - 1 - row;
				for (int x = 0; x < w; x++) {
					int i = x * channels;
					Color32 c;
					switch (colorType) {
					case 0: c = new Color32(line[i], line[i], line[i], 255); break;
					case 2: c = new Color32(line[i], line[i + 1], line[i + 2], 255); break;
					case 3:
						int p = line[i] * 3;
						byte a = paletteAlpha != null && line[i] < paletteAlpha.Length ? paletteAlpha[line[i]] : (byte)255;
						c = palette != null && p + 2 < palette.Length ? new Color32(palette[p], palette[p + 1], palette[p + 2], a) : new Color32(0, 0, 0, a);
						break;
					case 4: c = new Color32(line[i], line[i], line[i], line[i + 1]); break;
					default: c = new Color32(line[i], line[i + 1], line[i + 2], line[i + 3]); break;
					}
					pixels[y * w + x] = c;
				}
				var swap = prev; prev = line; line = swap;
			}
			return true;
		}

		static void Unfilter(int filter, byte[] line, byte[] prev, int bpp)
		{
			for (int i = 0; i < line.Length; i++) {
				int left = i >= bpp ? line[i - bpp] : 0;
				int up = prev[i];
				int upLeft = i >= bpp ? prev[i - bpp] : 0;
				int add;
				switch (filter) {
				case 1: add = left; break;
				case 2: add = up; break;
				case 3: add = (left + up) / 2; break;
				case 4:
					int pa = Math.Abs(up - upLeft), pb = Math.Abs(left - upLeft), pc = Math.Abs(left + up - 2 * upLeft);
					add = pa <= pb && pa <= pc ? left : pb <= pc ? up : upLeft;
					break;
				default: add = 0; break;
				}
				line[i] = (byte)(line[i] + add);
			}
		}

		// The size from a JPEG's start-of-frame marker.
		static bool JpegSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
			int pos = 2;
			while (pos + 9 < d.Length) {
				if (d[pos] != 0xFF) return false;
				int marker = d[pos + 1];
				int len = (d[pos + 2] << 8) | d[pos + 3];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) {
					h = (d[pos + 5] << 8) | d[pos + 6];
					w = (d[pos + 7] << 8) | d[pos + 8];
					return w > 0 && h > 0;
				}
				pos += 2 + len;
			}
			return false;
		}

		static bool StartsWith(byte[] data, byte[] prefix)
		{
			for (int i = 0; i < prefix.Length; i++) if (data[i] != prefix[i]) return false;
			return true;
		}

		static uint ReadBigEndian(byte[] b, int i)
		{
			return (uint)(b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]);
		}

		static void WriteBigEndian(byte[] b, int i, uint v)
		{
			b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v;
		}

		static void WriteChunk(Stream s, string type, byte[] body)
		{
			var head = new byte[8];
			WriteBigEndian(head, 0, (uint)body.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head, 0, 8);
			s.Write(body, 0, body.Length);
			var crc = new byte[4];
			WriteBigEndian(crc, 0, Crc32(head, 4, 4, body));
			s.Write(crc, 0, 4);
		}

		// A zlib stream: header, deflate data, Adler-32 of the data.
		static byte[] Zlib(byte[] data)
		{
			var ms = new MemoryStream();
			ms.WriteByte(0x78);
			ms.WriteByte(0x9C);
			using (var deflate = new DeflateStream(ms, CompressionMode.Compress, true)) deflate.Write(data, 0, data.Length);
			uint a = 1, b = 0;
			foreach (byte x in data) {
				a = (a + x) % 65521;
				b = (b + a) % 65521;
			}
			var sum = new byte[4];
			WriteBigEndian(sum, 0, b << 16 | a);
			ms.Write(sum, 0, 4);
			return ms.ToArray();
		}

		static uint[] crcTable;

		static uint Crc32(byte[] head, int offset, int count, byte[] body)
		{
			if (crcTable == null) {
				var table = new uint[256];
				for (uint n = 0; n < 256; n++) {
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
				crcTable = table;
			}
			uint crc = 0xFFFFFFFFu;
			for (int i = offset; i < offset + count; i++) crc = crcTable[(crc ^ head[i]) & 0xFF] ^ (crc >> 8);
			foreach (byte x in body) crc = crcTable[(crc ^ x) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}
	}
}
