// Stand-in for UnityEngine: Texture2D and ScreenCapture; with no renderer, every image is a blank (black) one of its size.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public sealed class Texture2D : Texture
	{
		public int width { get; }
		public int height { get; }
		public Texture2D(int width, int height) => (this.width, this.height) = (width, height);

		/// <summary>An 8-bit grey PNG: each row a filter byte and its pixels, all zero.</summary>
		public byte[] EncodeToPNG()
		{
			var pixels = new MemoryStream();
			using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal)) zlib.Write(new byte[(width + 1) * height]);
			return [0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, .. Chunk("IHDR", [.. BigEndian(width), .. BigEndian(height), 8, 0, 0, 0, 0]),
				.. Chunk("IDAT", pixels.ToArray()), .. Chunk("IEND", [])];
		}

		/// <summary>Length, type, data and the CRC-32 of type and data.</summary>
		static byte[] Chunk(string type, byte[] data)
		{
			byte[] body = [.. Encoding.ASCII.GetBytes(type), .. data];
			var crc = ~0u;
			foreach (var b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = crc >> 1 ^ (crc & 1) * 0xEDB88320;
			}
			return [.. BigEndian(data.Length), .. body, .. BigEndian((int)~crc)];
		}

		static byte[] BigEndian(int n) => [(byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n];
	}

	public static class ScreenCapture
	{
		/// <summary>The screen here is 1280 x 720.</summary>
		public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(1280, 720);
	}
}
