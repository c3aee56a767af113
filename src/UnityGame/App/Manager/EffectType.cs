namespace UnityGame.App.Manager
{
	/// <summary>
	/// The effects EffectManager shows; each indexes its prefab list.
	/// </summary>
	public enum EffectType
	{
		PlayerHit,
	}
}
