namespace UnityGame.Data
{
	/// <summary>
	/// 対人戦データ.
	/// </summary>
	[System.Serializable]
	public class LocalBattleData
	{
		/// <summary>
		/// ステージデザイン識別子.
		/// </summary>
		public App.StageDesign Design;
		/// <summary>
		/// 順序.
		/// </summary>
		public int Order = -1;
	}
}
