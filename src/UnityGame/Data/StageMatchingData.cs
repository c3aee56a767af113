namespace UnityGame.Data
{
	/// <summary>
	/// コードステージマッチングデータ.
	/// </summary>
	[System.Serializable]
	public class StageMatchingData
	{
		/// <summary>
		/// マップサイズ.
		/// </summary>
		public bool IsMini;
		/// <summary>
		/// コースデータ.
		/// </summary>
		public System.Collections.Generic.List<MatchingClass> Class;
	}
}
