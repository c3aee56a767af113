namespace UnityGame.Data
{
	/// <summary>
	/// Avatar data.
	/// </summary>
	[UnityEngine.CreateAssetMenu(menuName = "ペンギン/Avatar")]
	public class DataAvatar : DataBase
	{
		/// <summary>
		/// All avatar parts.
		/// </summary>
		public System.Collections.Generic.List<AvatarAsset> AvatarData = new System.Collections.Generic.List<AvatarAsset>();
	}
}
