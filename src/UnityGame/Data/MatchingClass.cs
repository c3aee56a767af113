namespace UnityGame.Data
{
	/// <summary>
	/// Rank match class.
	/// </summary>
	public enum MatchingClass
	{
		/// <summary>
		/// Beginner.
		/// </summary>
		Beginner,
		/// <summary>
		/// Intermediate.
		/// </summary>
		Intermediate,
		/// <summary>
		/// Advanced.
		/// </summary>
		Advanced,
		/// <summary>
		/// Expert.
		/// </summary>
		Expert,
	}
}
