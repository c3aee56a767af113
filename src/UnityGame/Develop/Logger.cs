namespace UnityGame.Develop
{
	/// <summary>
	/// A log for debug builds only.
	/// </summary>
	public static class Logger
	{
		[System.Diagnostics.Conditional("DEBUG")]
		public static void Log(string message) => UnityEngine.Debug.Log(message);
	}
}
