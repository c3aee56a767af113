namespace UnityGame.Utility
{
	/// <summary>
	/// Small shared helpers.
	/// </summary>
	public static class Utility
	{
		/// <summary>
		/// A callback that does nothing.
		/// </summary>
		public static void Nothing() { }
	}
}
