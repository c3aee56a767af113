namespace UnityGame.App
{
	/// <summary>
	/// 解放条件.
	/// </summary>
	[System.Serializable]
	public class ReleaseData : System.ICloneable
	{
		/// <summary>
		/// 解放条件の種類.
		/// </summary>
		public enum ReleaseType
		{
			/// <summary>
			/// Free.
			/// </summary>
			Free,
			/// <summary>
			/// Coin.
			/// </summary>
			Coin,
			/// <summary>
			/// Ranking battle win.
			/// </summary>
			RankBattle,
			/// <summary>
			/// Stage only.
			/// </summary>
			LocalBattle,
			/// <summary>
			/// Purchase.
			/// </summary>
			Purchase,

            /// <summary>
            /// Ranking First.
            /// </summary>
            RankingBattleFirst,
		}

		/// <summary>
		/// Type.
		/// </summary>
		public ReleaseType Type;
		/// <summary>
		/// Amount.
		/// </summary>
		public int Amount;

		/// <summary>
		/// アイテムID.
		/// </summary>
		public string ProductId;

		/// <summary>
		/// Clone object.
		/// </summary>
		/// <returns>The clone.</returns>
		public object Clone()
		{
			// Shallow copy: all fields here are a value type, an int or an immutable string, so
			// the clone shares no mutable state with the original.
			return this.MemberwiseClone ();
		}
	}
}
