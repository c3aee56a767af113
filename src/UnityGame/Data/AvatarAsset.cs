using System.Linq;

namespace UnityGame.Data
{
	/// <summary>
	/// One avatar part.
	/// </summary>
	[System.Serializable]
	public class AvatarAsset
	{
		/// <summary>
		/// Slot.
		/// </summary>
		public AvatarParts AvatarParts;
		/// <summary>
		/// Number within the slot.
		/// </summary>
		public int No;
		/// <summary>
		/// Release data.
		/// </summary>
		public App.ReleaseData ReleaseData;
		/// <summary>
		/// Display parameters.
		/// </summary>
		public System.Collections.Generic.List<AvatarParameter> Parameters = new System.Collections.Generic.List<AvatarParameter>();

		/// <summary>
		/// Copy that shares no release data or parameter entry with this one.
		/// </summary>
		public AvatarAsset DeepCopy()
		{
			var copy = (AvatarAsset)MemberwiseClone();
			copy.ReleaseData = (App.ReleaseData)ReleaseData?.Clone();
			copy.Parameters = Parameters?.Select(x => (AvatarParameter)x.Clone()).ToList();
			return copy;
		}
	}
}
