namespace UnityGame.App
{
    /// <summary>
    /// 汎用的な定数定義.
    /// </summary>
	public class DefineSdk
	{
		/// <summary>
		/// Apple ID.
		/// </summary>
		public const string AppleId = "YOUR_APPLE_ID";
		/// <summary>
		/// アイアンソース広告ID.
		/// </summary>
		public const string AdIronSource = "YOUR_IRONSOURCE_APP_KEY";
		/// <summary>
		/// アプスフライヤー開発キー.
		/// </summary>
		public const string AppsFlyerDevKey = "YOUR_APPSFLYER_DEV_KEY";
		/// <summary>
		/// 楽天広告ID.
		/// </summary>
		public const string RakutenActionCode = "YOUR_RAKUTEN_ACTION_CODE";
	}
}
