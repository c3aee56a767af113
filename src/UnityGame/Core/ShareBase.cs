using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityGame.Utility;

namespace UnityGame.Core
{
	/// <summary>
	/// Base of the share buttons: Twitter, the share image, the screenshot and the saved picture.
	/// There is no screen to read here, so every image is a blank PNG of its size.
	/// </summary>
	public class ShareBase : MonoBehaviour
	{
		const string FileName = "share.png";
		const string GalleryFolder = "Gallery";
		const int ScreenShotWidth = 16, ScreenShotHeight = 9;

		static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

		/// <summary>
		/// The image to share, written by CreateShareImage or CreateScreenShot.
		/// </summary>
		protected string _SharePath;

		protected virtual void Start()
		{
			_SharePath = Path.Combine(Application.persistentDataPath, FileName);
		}

		/// <summary>
		/// Posts the text through Twitter's share link, with the image at _SharePath when withImage.
		/// </summary>
		protected void Twitter(string text, bool withImage, UnityAction onComplete)
		{
			if (withImage)
			{
				Plugins.ShareTextAndImage(text, _SharePath);
			}
			else
			{
				Plugins.ShareText(text);
			}
			onComplete?.Invoke();
		}

		/// <summary>
		/// Writes the sprite to _SharePath.
		/// </summary>
		protected void CreateShareImage(Sprite s, UnityAction onComplete)
		{
			WritePng(_SharePath, (int)s.rect.width, (int)s.rect.height);
			onComplete?.Invoke();
		}

		/// <summary>
		/// Writes the screen to _SharePath and hands it back as a sprite.
		/// </summary>
		protected void CreateScreenShot(UnityAction<Sprite> onComplete)
		{
			WritePng(_SharePath, ScreenShotWidth, ScreenShotHeight);
			onComplete?.Invoke(new Sprite { name = FileName });
		}

		/// <summary>
		/// Copies the share image (a screenshot when there is none yet) to the gallery.
		/// </summary>
		protected void SavePicture(UnityAction onComplete)
		{
			if (!File.Exists(_SharePath))
			{
				WritePng(_SharePath, ScreenShotWidth, ScreenShotHeight);
			}
			var folder = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, GalleryFolder));
			var path = Path.Combine(folder.FullName, $"{folder.GetFiles().Length + 1}.png");
			File.Copy(_SharePath, path);
			Debug.Log($"Picture saved: {path}");
			onComplete?.Invoke();
		}

		#region PNG

		/// <summary>
		/// A white RGB image: each row a filter byte then its pixels, deflated into one IDAT chunk.
		/// </summary>
		static void WritePng(string path, int width, int height)
		{
			var pixels = new byte[(width * 3 + 1) * height];
			for (int i = 0; i < pixels.Length; i++)
			{
				pixels[i] = (byte)(i % (width * 3 + 1) == 0 ? 0 : 0xFF);
			}

			var header = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(header, width);
			BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
			header[8] = 8;
			header[9] = 2;

			var data = new MemoryStream();
			using (var zlib = new ZLibStream(data, CompressionLevel.Optimal))
			{
				zlib.Write(pixels);
			}

			using var file = File.Create(path);
			file.Write(PngSignature);
			WriteChunk(file, "IHDR", header);
			WriteChunk(file, "IDAT", data.ToArray());
			WriteChunk(file, "IEND", new byte[0]);
		}

		/// <summary>
		/// Length, type, data and the CRC of type and data.
		/// </summary>
		static void WriteChunk(Stream stream, string type, byte[] data)
		{
			var body = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
			data.CopyTo(body, 4);

			var number = new byte[4];
			BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
			stream.Write(number);
			stream.Write(body);
			BinaryPrimitives.WriteUInt32BigEndian(number, Crc(body));
			stream.Write(number);
		}

		static uint Crc(byte[] bytes)
		{
			uint crc = 0xFFFFFFFF;
			foreach (var b in bytes)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			return ~crc;
		}

		#endregion
	}
}
