namespace UnityGame.Data
{
	/// <summary>
	/// Avatar slot.
	/// </summary>
	public enum AvatarParts
	{
		/// <summary>
		/// Body.
		/// </summary>
		Character = 0,
		/// <summary>
		/// Weapon.
		/// </summary>
		Weapon = 1,
		/// <summary>
		/// Option.
		/// </summary>
		Option = 2,
	}
}
