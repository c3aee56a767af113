using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityGame.Utility
{
	/// <summary>
	/// The text table: key to display text, read once from Resources "Text/TextData".
	/// Only the English table ships, so every AppLanguage reads it.
	/// </summary>
	public static class TextData
	{
		[Serializable]
		class Entry
		{
			public string Key;
			public string Text;
		}

		[Serializable]
		class Table
		{
			public Entry[] Texts;
		}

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
			if (_Table == null)
			{
				_Table = JsonUtility.FromJson<Table>(Resources.Load<TextAsset>(Path).text).Texts.ToDictionary(x => x.Key, x => x.Text);
			}
			return _Table.TryGetValue(key, out var text) ? text : string.Empty;
		}
	}
}
