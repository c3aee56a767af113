using System.Linq;

namespace UnityGame.App
{
	/// <summary>
	/// アバターに必要な情報をまとめた構造体.
	/// </summary>
	[System.Serializable]
	public class AvatarData
	{
		/// <summary>
		/// Ids.
		/// </summary>
		public int[] Ids = new int[3];

		/// <summary>
		/// The constructor.
		/// </summary>
		public AvatarData()
		{
		}

		/// <summary>
		/// The constructor.
		/// </summary>
		/// <param name="data">Data.</param>
		public AvatarData(AvatarData data)
		{
			// Copies the array so the new instance does not share Ids with the source.
			Ids = data.Ids.ToArray();
		}
	}
}
