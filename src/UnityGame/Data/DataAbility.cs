namespace UnityGame.Data
{
	/// <summary>
	/// Ability data.
	/// </summary>
	[UnityEngine.CreateAssetMenu(menuName = "ペンギン/Ability")]
	public class DataAbility : DataBase
	{
		/// <summary>
		/// Power-up settings.
		/// </summary>
		public System.Collections.Generic.List<Powerup> AbilityPowerup = new System.Collections.Generic.List<Powerup>();

		/// <summary>
		/// One power-up.
		/// </summary>
		[System.Serializable]
		public class Powerup
		{
			/// <summary>
			/// Item.
			/// </summary>
			public ItemType Type;
			/// <summary>
			/// Initial value.
			/// </summary>
			public float Init;
		}
	}
}
