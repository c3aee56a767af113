namespace UnityGame.Ad
{
	/// <summary>
	/// Reports the rank-battle action to the reward SDK.
	/// </summary>
	public static class RakutenBadge
	{
		public static void LogAction() => RakutenReward.GetInstance().LogAction(App.DefineSdk.RakutenActionCode);
	}
}
