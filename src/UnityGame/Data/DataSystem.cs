namespace UnityGame.Data
{
	/// <summary>
	/// システムデータ.
	/// </summary>
	[UnityEngine.CreateAssetMenu(menuName = "ペンギン/System")]
	public class DataSystem : DataBase
	{
		/// <summary>
		/// レビュー案内設定.
		/// </summary>
		public System.Collections.Generic.List<ReviewData> Reviews = new System.Collections.Generic.List<ReviewData>();
		/// <summary>
		/// 広告間隔.
		/// </summary>
		public int AdInterstitialInterval = 3;
	}

	/// <summary>
	/// レビュー案内データ.
	/// </summary>
	[System.Serializable]
	public class ReviewData
	{
		/// <summary>
		/// 案内上限.
		/// </summary>
		public int Limit;
		/// <summary>
		/// 案内した数.
		/// </summary>
		public int Count;
	}
}
