/*
 * Shows the player's name, coin total and saved rank, then posts the coin total to the ranking
 * service. When the post succeeds, it fetches the player's rank, which is saved and shown, and the
 * ranking list, which `CreateList` turns into rows. `_Ranking` is static and shared by every
 * instance of the scene. `_Items` tracks the spawned rows so a rebuild destroys the old ones
 * first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGame.App.Manager;
using UnityGame.Core;
using UnityGame.Utility;

namespace UnityGame.App.Scene
{
	/// <summary>
	/// シーン：ランキング
	/// </summary>
	public class Ranking : Base
	{
		/// <summary>
		/// テキストプレイヤー名
		/// </summary>
		[SerializeField]
		Text _TextName;

		/// <summary>
		/// テキストランク
		/// </summary>
		[SerializeField]
		Text _TextRank;

		/// <summary>
		/// テキスト所持コイン
		/// </summary>
		[SerializeField]
		Text _TextCoin;

		/// <summary>
		/// Content
		/// </summary>
		[SerializeField]
		RectTransform _Content;

		/// <summary>
		/// ランキング用アイテム
		/// </summary>
		[SerializeField]
		GameObject _PrefabItem;

		/// <summary>
		/// ランキング用アイテム(大きい版）
		/// </summary>
		[SerializeField]
		GameObject _PrefabItemL;

		/// <summary>
		/// ランキング順位スプライト
		/// </summary>
		[SerializeField]
		Sprite[] _SpriteRanking;

		/// <summary>
		/// 起動処理
		/// </summary>
		void Start()
		{
			//情報キャッシュ
			var save = SaveManager.Instance.Game;

			//順位更新
			UnityAction updateRank = () => { _TextRank.text = TextData.Get("Ranking2").Replace("{n}", string.Format("{0}", save.BattleLog.Ranking)); };

			_TextName.text = save.PlayerName;
			_TextCoin.text = string.Format("{0}", save.BattleLog.CoinTotal);
			updateRank();

			//送信データ作成
			var data = new Utility.Ranking.RankingData()
			{
				Guid = save.Guid,
				Name = save.PlayerName,
				Score = save.BattleLog.CoinTotal,
			};

			//リクエスト送信
			_Ranking.PostRanking(data, save.BattleLog.Count,
				() =>
				{
					// Both fetches are issued together once the post succeeds; neither waits for
					// the other.
					_Ranking.FetchRank(save.BattleLog.CoinTotal, (rank) =>
					{
						save.BattleLog.Ranking = rank;
						// The fetched rank is saved, so it is shown at once on the next visit,
						// before any new fetch.
						Manager.SaveManager.Instance.Save();
						updateRank();
					});
					_Ranking.FetchRanking(CreateList);
				}, Utility.Utility.Nothing
			);
		}

		/// <summary>
		/// ランキング作成
		/// </summary>
		void CreateList()
		{
			// Removes the rows from any earlier build before adding new ones.
			_Items.ForEach(x => DestroyImmediate(x));
			_Items.Clear();

			string textRank = TextData.Get("Ranking2");
			float height = 0.0f;

			_Ranking.RankingList.ForEach(x =>
			{
				//ランクにより生成プレハブ変更
				int n = _Ranking.RankingList.IndexOf(x);
				// The first `_SpriteRanking.Length` entries use the large prefab with a rank
				// image. For example, with three sprites, indices 0 to 2 get images and index 3
				// gets the text rank "4".
				var prefab = (n < _SpriteRanking.Length) ? _PrefabItemL : _PrefabItem;
				var item = Instantiate(prefab, _Content);
				_Items.Add(item);

				//ランク画像
				if (n >= _SpriteRanking.Length)
				{
					item.FindEx("Layout/TextRank").GetText().text = textRank.Replace("{n}", string.Format("{0}", n + 1));
				}
				else
				{
					item.FindEx("ImageRank").GetImage().sprite = _SpriteRanking[n];
				}

				(item.FindEx("TextName")?.GetText() ?? item.FindEx("Layout/TextName")?.GetText()).text = string.Format("{0}", x.Name);
				item.FindEx("TextScore").GetText().text
					= string.Format("{0}", x.Score);

				// Row heights are summed to size the scroll content below.
				height += item.GetRectTransform().sizeDelta.y;
			});

			//content＿高さ調整
			int max = _Ranking.RankingList.Count;
			var layout = _Content.GetComponent<VerticalLayoutGroup>();
			var size = _Content.sizeDelta;
			// Content height is the row heights, plus spacing between rows, plus top and bottom
			// padding. For example, three 100-unit rows with spacing 10 and padding 20/20 give 300
			// + 20 + 40 = 360.
			size.y = height + (layout.spacing * (max - 1)) + layout.padding.top + layout.padding.bottom;
			_Content.sizeDelta = size;

			//バナー広告
			Ad.AdBanner.Show();
		}

		/// <summary>
		/// ランキング
		/// </summary>
		static Utility.Ranking _Ranking = new Utility.Ranking();

		/// <summary>
		/// ランキング用リストアイテム
		/// </summary>
		List<GameObject> _Items = new List<GameObject>();
	}
}
