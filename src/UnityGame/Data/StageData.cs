namespace UnityGame.Data
{
	/// <summary>
	/// One stage.
	/// </summary>
	[System.Serializable]
	public class StageData
	{
		/// <summary>
		/// Number.
		/// </summary>
		public int No;
		/// <summary>
		/// Local battle design and order.
		/// </summary>
		public LocalBattleData LocalBattle;
		/// <summary>
		/// Release data.
		/// </summary>
		public App.ReleaseData ReleaseData;
		/// <summary>
		/// Start position per slot, slot 1 first.
		/// </summary>
		public System.Collections.Generic.List<StartSetData> StartSet = new System.Collections.Generic.List<StartSetData>();
		/// <summary>
		/// Rank match settings.
		/// </summary>
		public StageMatchingData Matching;
		/// <summary>
		/// The floor grid, row y first.
		/// </summary>
		public FloorData Floor;

		/// <summary>
		/// Start position and rotation.
		/// </summary>
		[System.Serializable]
		public class StartSetData
		{
			/// <summary>
			/// Position.
			/// </summary>
			public UnityEngine.Vector3 Pos;
			/// <summary>
			/// Rotation.
			/// </summary>
			public UnityEngine.Quaternion Rot = UnityEngine.Quaternion.identity;
		}
	}
}
