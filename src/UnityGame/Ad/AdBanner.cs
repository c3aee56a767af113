// Stand-in for the ad network's banner: prints what it would show.
namespace UnityGame.Ad
{
	public static class AdBanner
	{
		public static void PreLoad() => UnityEngine.Debug.Log("Ad: banner loaded");
		public static void Show() => UnityEngine.Debug.Log("Ad: banner shown");
	}
}
