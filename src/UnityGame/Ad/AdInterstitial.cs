// Stand-in for the ad network's interstitial: prints what it would show.
namespace UnityGame.Ad
{
	public static class AdInterstitial
	{
		public static void Show() => UnityEngine.Debug.Log("Ad: interstitial shown");
	}
}
