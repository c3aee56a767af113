using System;
using UnityEngine;

namespace UnityGame.Utility
{
	/// <summary>
	/// Share and store review. There is no native share sheet or store here, so their web pages are opened.
	/// </summary>
	public static class Plugins
	{
		const string ShareUrl  = "https://twitter.com/intent/tweet?text=";
		const string ReviewUrl = "https://apps.apple.com/app/id{0}?action=write-review";

		/// <summary>
		/// Opens a share link holding the text.
		/// </summary>
		public static void ShareText(string text)
		{
			Application.OpenURL(ShareUrl + Uri.EscapeDataString(text));
		}

		/// <summary>
		/// Opens a share link holding the text; a link cannot carry the image, so its path is only logged.
		/// </summary>
		public static void ShareTextAndImage(string text, string imagePath)
		{
			Debug.Log($"Share image: {imagePath}");
			ShareText(text);
		}

		/// <summary>
		/// Opens the store's review page for the app.
		/// </summary>
		public static void ShowReviewPage(string appStoreId)
		{
			Application.OpenURL(string.Format(ReviewUrl, Uri.EscapeDataString(appStoreId)));
		}
	}
}
