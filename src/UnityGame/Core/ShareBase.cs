using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityGame.Utility;

namespace UnityGame.Core
{
	/// <summary>
	/// Base of the share buttons: Twitter, the share image, the screenshot and the saved picture.
	/// </summary>
	public class ShareBase : MonoBehaviour
	{
		const string FileName = "share.png";
		const string GalleryFolder = "Gallery";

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
			File.WriteAllBytes(_SharePath, s.texture.EncodeToPNG());
			onComplete?.Invoke();
		}

		/// <summary>
		/// Writes the screen to _SharePath and hands it back as a sprite.
		/// </summary>
		protected void CreateScreenShot(UnityAction<Sprite> onComplete)
		{
			var texture = WriteScreenShot();
			var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one / 2);
			sprite.name = FileName;
			onComplete?.Invoke(sprite);
		}

		/// <summary>
		/// Copies the share image (a screenshot when there is none yet) to the gallery.
		/// </summary>
		protected void SavePicture(UnityAction onComplete)
		{
			if (!File.Exists(_SharePath))
			{
				WriteScreenShot();
			}
			var folder = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, GalleryFolder));
			var path = Path.Combine(folder.FullName, $"{folder.GetFiles().Length + 1}.png");
			File.Copy(_SharePath, path);
			Debug.Log($"Picture saved: {path}");
			onComplete?.Invoke();
		}

		/// <summary>
		/// Writes the screen to _SharePath.
		/// </summary>
		Texture2D WriteScreenShot()
		{
			var texture = ScreenCapture.CaptureScreenshotAsTexture();
			File.WriteAllBytes(_SharePath, texture.EncodeToPNG());
			return texture;
		}
	}
}
