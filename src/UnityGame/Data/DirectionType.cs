namespace UnityGame.Data
{
	/// <summary>
	/// Facing of an avatar.
	/// </summary>
	public enum DirectionType
	{
		/// <summary>
		/// Menu display.
		/// </summary>
		Default,
		/// <summary>
		/// Forward.
		/// </summary>
		Forward,
		/// <summary>
		/// Backward.
		/// </summary>
		Backward,
		/// <summary>
		/// Side.
		/// </summary>
		Side,
	}
}
