namespace UnityGame.Data
{
	/// <summary>
	/// スタンプデータ.
	/// </summary>
	[UnityEngine.CreateAssetMenu(menuName = "ペンギン/Stamp")]
	public class DataStamp : DataBase
	{
		/// <summary>
		/// All stamp data.
		/// </summary>
		public System.Collections.Generic.List<StampData> StampData;
	}
}
