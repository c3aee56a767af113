namespace UnityGame.App
{
	/// <summary>
	/// The sprites of an avatar part.
	/// </summary>
	public enum AvatarKind
	{
		Default = 0,
		/// <summary>
		/// Left hand.
		/// </summary>
		HandL = 1,
		/// <summary>
		/// Right hand.
		/// </summary>
		HandR = 2,
		Foward,
		Back,
		Side,
	}
}
