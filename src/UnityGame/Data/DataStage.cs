namespace UnityGame.Data
{
	/// <summary>
	/// Stage data.
	/// </summary>
	[UnityEngine.CreateAssetMenu(menuName = "ペンギン/Stage")]
	public class DataStage : DataBase
	{
		/// <summary>
		/// All stages.
		/// </summary>
		public System.Collections.Generic.List<StageData> StageData = new System.Collections.Generic.List<StageData>();
	}
}
