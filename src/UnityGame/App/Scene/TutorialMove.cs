namespace UnityGame.App.Scene
{
	/// <summary>
	/// The moves the tutorial allows: Stop clears them, the others add one.
	/// </summary>
	public enum TutorialMove
	{
		Up,
		Stop,
		Right,
		Left,
	}
}
