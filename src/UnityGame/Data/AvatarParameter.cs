namespace UnityGame.Data
{
	/// <summary>
	/// One display parameter of an avatar part.
	/// </summary>
	[System.Serializable]
	public class AvatarParameter : System.ICloneable
	{
		/// <summary>
		/// What the parameter changes.
		/// </summary>
		public ParameterType ParameterType;
		/// <summary>
		/// Facing it applies to.
		/// </summary>
		public DirectionType Direction;
		/// <summary>
		/// Target slot.
		/// </summary>
		public AvatarParts AvatarParts;
		/// <summary>
		/// Sprite kind.
		/// </summary>
		public App.AvatarKind AvatarKind;
		/// <summary>
		/// Target part number.
		/// </summary>
		public int No;
		/// <summary>
		/// Sprite index within the part.
		/// </summary>
		public int Index;
		/// <summary>
		/// Offset.
		/// </summary>
		public UnityEngine.Vector2 Offset;
		/// <summary>
		/// Value.
		/// </summary>
		public float ValueF;
		/// <summary>
		/// Joint; an option joint attaches to the body joint of the same value.
		/// </summary>
		public int JointType;
		/// <summary>
		/// Sorting.
		/// </summary>
		public Core.Sort.Type SortingType;

		/// <summary>
		/// Clone object.
		/// </summary>
		/// <returns>The clone.</returns>
		public object Clone()
		{
			return MemberwiseClone();
		}
	}
}
