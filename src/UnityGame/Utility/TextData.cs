using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace UnityGame.Utility
{
	/// <summary>
	/// The text table: key to display text, read once from Resources "Text/TextData".
	/// Only the English table ships, so every AppLanguage reads it.
	/// </summary>
	public static class TextData
	{
		const string Path = "Text/TextData";

		static Dictionary<string, string> _Table;

		/// <summary>
		/// No font ships with the table: null, so each label keeps its own.
		/// </summary>
		public static Font Font { get; }

		/// <summary>
		/// The text for the key; "" when the key is unknown.
		/// </summary>
		public static string Get(string key)
		{
			if (key == null) { return string.Empty; }
			return Table.TryGetValue(key, out var text) ? text : string.Empty;
		}

		static Dictionary<string, string> Table => _Table ?? (_Table = Load());

		static Dictionary<string, string> Load()
		{
			var asset = Resources.Load<TextAsset>(Path);
			if (asset == null)
			{
				Debug.LogError($"TextData: {Path} not found.");
				return new Dictionary<string, string>();
			}

			try
			{
				return JsonSerializer.Deserialize<Dictionary<string, string>>(asset.text) ?? new Dictionary<string, string>();
			}
			catch (JsonException e)
			{
				Debug.LogError($"TextData: {e.Message}");
				return new Dictionary<string, string>();
			}
		}
	}
}
