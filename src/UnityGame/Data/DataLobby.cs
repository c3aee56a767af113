namespace UnityGame.Data
{
	/// <summary>
	/// Lobby data.
	/// </summary>
	[UnityEngine.CreateAssetMenu(menuName = "ペンギン/Lobby")]
	public class DataLobby : DataBase
	{
		/// <summary>
		/// Avatar position per slot, slot 1 first.
		/// </summary>
		public UnityEngine.Vector3[] AvaterPos = new UnityEngine.Vector3[4];
		/// <summary>
		/// Avatar scaling.
		/// </summary>
		public float Scale = 1f;
		/// <summary>
		/// Name label offset from the avatar.
		/// </summary>
		public UnityEngine.Vector2 NameOffset;
		/// <summary>
		/// Total coins earned needed for each class, indexed by MatchingClass.
		/// </summary>
		public System.Collections.Generic.List<int> MatchingCoin = new System.Collections.Generic.List<int>();

		/// <summary>
		/// The highest class whose coin threshold the total reaches; the lowest class when none does.
		/// </summary>
		/// <returns>The matching class.</returns>
		/// <param name="coinTotal">Total coins earned.</param>
		public MatchingClass GetMatchingClass(int coinTotal)
		{
			var ret = (MatchingClass)0;
			var count = System.Math.Min(MatchingCoin.Count, System.Enum.GetValues(typeof(MatchingClass)).Length);
			for (var i = 0; i < count; i++)
			{
				if (coinTotal >= MatchingCoin[i])
				{
					ret = (MatchingClass)i;
				}
			}
			return ret;
		}
	}
}
