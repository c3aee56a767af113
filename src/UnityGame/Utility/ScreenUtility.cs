namespace UnityGame.Utility
{
	/// <summary>
	/// Fitting the layout to the device screen.
	/// </summary>
	public static class ScreenUtility
	{
		/// <summary>
		/// The factor for lobby slot positions; there is no device screen here, so the design aspect holds: 1.
		/// </summary>
		public static float ScalingAspect()
		{
			return 1f;
		}
	}
}
