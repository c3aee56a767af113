namespace UnityGame.Core
{
	/// <summary>
	/// Drawing order of the avatar parts.
	/// </summary>
	public static class Sort
	{
		/// <summary>
		/// Parts from back to front; Max follows them all and is no part.
		/// </summary>
		public enum Type
		{
			BackMost,
			Body,
			Weapon,
			Option,
			Hand,
			Max,
		}

		const int Step = 10;

		/// <summary>
		/// The sortingOrder of the part: later types draw in front.
		/// </summary>
		public static int GetValue(Type t)
		{
			return (int)t * Step;
		}
	}
}
