namespace UnityGame.Data
{
	/// <summary>
	/// Stamp data.
	/// </summary>
	[System.Serializable]
	public class StampData
	{
		/// <summary>
		/// Number.
		/// </summary>
		public int No;
		/// <summary>
		/// Release data.
		/// </summary>
		public App.ReleaseData ReleaseData;
	}
}
