namespace UnityGame.App.Scene
{
	/// <summary>
	/// A scene's progress.
	/// </summary>
	public enum SceneEvent
	{
		/// <summary>
		/// The scene has finished appearing.
		/// </summary>
		Showed,
	}

	/// <summary>
	/// What a scene's stream carries.
	/// </summary>
	public struct SceneEventData
	{
		public SceneEvent Event;
	}
}
