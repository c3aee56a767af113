using UnityEngine;

namespace UnityGame.Utility
{
	/// <summary>
	/// The language the game shows.
	/// </summary>
	public static class AppLanguage
	{
		/// <summary>
		/// The device language.
		/// </summary>
		public static SystemLanguage Language => Application.systemLanguage;
	}
}
