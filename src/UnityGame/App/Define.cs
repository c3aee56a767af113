namespace UnityGame.App
{
    /// <summary>
    /// 汎用的な定数定義.
    /// </summary>
    public class Define {
		/// <summary>
		/// 現在のアプリバージョン.
		/// </summary>
		public const int AppVersion = 2;
		/// <summary>
		/// 通信のバージョン、この値が違う環境とはマッチングできない.
		/// </summary>
		public const string NetworkVersion = "1.1.0";
		/// <summary>
		/// 同時アクセス可能プレイヤー数.
		/// </summary>
		public const int PlayerMax = 4;
		/// <summary>
		/// プレイヤーごとの色.
		/// </summary>
		public static readonly UnityEngine.Color[] PlayerColor = new UnityEngine.Color[] {
			new UnityEngine.Color(255.0f/255, 036.0f/255, 036.0f/255, 1),
			new UnityEngine.Color(041.0f/255, 072.0f/255, 255.0f/255, 1),
			new UnityEngine.Color(255.0f/255, 160.0f/255, 046.0f/255, 1),
			new UnityEngine.Color(044.0f/255, 255.0f/255, 044.0f/255, 1),
		};
	}
}
