namespace UnityGame.App
{
	/// <summary>
	/// A stage's look; its number is Config.DesignId.
	/// </summary>
	public enum StageDesign
	{
		Snow,
		Jungle,
		Desert,
	}
}
