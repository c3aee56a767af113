// Stand-in for the ad network's rectangle: prints what it would show.
namespace UnityGame.Ad
{
	public static class AdRectangle
	{
		public static void Show() => UnityEngine.Debug.Log("Ad: rectangle shown");
		public static void Hide() => UnityEngine.Debug.Log("Ad: rectangle hidden");
	}
}
