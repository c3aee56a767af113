namespace UnityGame.Data
{
	/// <summary>
	/// Power-up item.
	/// </summary>
	public enum ItemType
	{
		/// <summary>
		/// Shell count.
		/// </summary>
		ShellNumUp,
		/// <summary>
		/// Shell life.
		/// </summary>
		ShellLifeUp,
		/// <summary>
		/// Attack.
		/// </summary>
		AttackUp,
	}
}
