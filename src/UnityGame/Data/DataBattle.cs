namespace UnityGame.Data
{
	/// <summary>
	/// Battle reward data.
	/// </summary>
	[UnityEngine.CreateAssetMenu(menuName = "ペンギン/Battle")]
	public class DataBattle : DataBase
	{
		/// <summary>
		/// Rank match rewards.
		/// </summary>
		public Reward RankMatch;
		/// <summary>
		/// Local match rewards.
		/// </summary>
		public Reward LocalMatch;

		/// <summary>
		/// Coins by rank and by kills.
		/// </summary>
		[System.Serializable]
		public class Reward
		{
			/// <summary>
			/// Coins by rank, read from index 4 - player count.
			/// </summary>
			public int[] Ranking;
			/// <summary>
			/// Coins by kill count, one kill first.
			/// </summary>
			public int[] Kill;
		}
	}
}
