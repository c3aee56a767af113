// After the match: the awards, the result with its rewards and share buttons, and the online ranking.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Manager;
using UnityGame.App.Scene;
using UnityGame.Data;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Both ranking rows come from one builder, and its flag picks the large layout for
		/// "RankingItemL".
		/// </summary>
		static void RegisterResult()
		{
			UnityEngine.SceneManagement.SceneManager.RegisterScene("Awards", AwardsScene);
			UnityEngine.SceneManagement.SceneManager.RegisterScene("Result", ResultScene);
			UnityEngine.SceneManagement.SceneManager.RegisterScene("Ranking", RankingScene);
			Resources.RegisterPrefab("RankingItem", () => RankingItem(false));
			Resources.RegisterPrefab("RankingItemL", () => RankingItem(true));
		}

		static GameObject Picture(Transform parent, string name, string sprite)
		{
			var go = Node(name, parent, typeof(RectTransform));
			// The Image's sprite is just named after the sprite argument, as Sprite makes it.
			go.AddComponent<Image>().sprite = Sprite(sprite);
			return go;
		}

		/// <summary>Places 1 to 3 on the lit podium with an effect and the win music, 4 on the background with the lose music.</summary>
		static void AwardsScene()
		{
			var canvas = Canvas();
			var bg = Picture(canvas, "Bg", "AwardsBg");
			var light = Picture(canvas, "Light", "Light");
			var podium = Node("Podium", canvas, typeof(RectTransform)).AddComponent<Image>();
			var avatar = Node("Avatar", canvas, typeof(RectTransform), typeof(Animator)).transform;
			// Setting is a non-public nested type of Awards. Array.CreateInstance makes a true
			// Setting[] of PlayerMax entries that Set can store in _Setting; an object[] would not
			// fit that field.
			var setting = typeof(Awards).GetNestedType("Setting", BindingFlags.NonPublic);
			var settings = Array.CreateInstance(setting, Define.PlayerMax);
			for (int rank = 1; rank <= Define.PlayerMax; rank++)
			{
				// Only ranks 1 to 3 get an effect picture, and it starts hidden. Every other
				// rank's Setting holds a null effect.
				var effect = rank <= 3 ? Picture(canvas, "Effect" + rank, "Effect" + rank) : null;
				effect?.SetActive(false);
				// Rank r goes to index r - 1. Rank 1 gets Podium1, Effect1, Bgm.Win and Se.Win.
				// Rank 2 gets Bgm.Win and Se.None. Rank 4 gets Bgm.Lose and Se.Lose, and any rank
				// past 4 gets Lose with Se.None.
				settings.SetValue(Value(typeof(Awards), "Setting", "Podium", Sprite("Podium" + rank), "Effect", effect,
					"Bgm", rank <= 3 ? SoundManager.Bgm.Win : SoundManager.Bgm.Lose,
					"Se", rank == 1 ? SoundManager.Se.Win : rank == 4 ? SoundManager.Se.Lose : SoundManager.Se.None), rank - 1);
			}
			var awards = Node("Awards");
			// The EventSystem sits under the Awards node.
			Node("EventSystem", awards.transform, typeof(EventSystem));
			awards.AddComponent<Awards>().Set("_DataAvatar", Data<DataAvatar>()).Set("_Avatar", avatar).Set("_Bg", bg)
				.Set("_ImageRanking", podium).Set("_Light", light).Set("_Setting", settings);
		}

		static void ResultScene()
		{
			var canvas = Canvas();
			// Each row gets a caption. The list order matters: Result's _ListAnim uses it, and the
			// score labels go into rows[0], rows[1] and rows[2] below.
			var rows = new[] { "Place", "KOs", "Coins" }.Select(x =>
			{
				var row = Node(x, canvas, typeof(RectTransform));
				Label(row.transform, "Caption", x);
				return row;
			}).ToList();
			var video = Button(canvas, "ButtonVideo", null, "Watch a video: coins x2");
			// An Animator sits on the video button itself.
			video.gameObject.AddComponent<Animator>();
			ShareButtons(canvas);
			// Before Result, whose Start resets the battle log that Review's Start reads.
			Node("Review").AddComponent<UnityGame.App.Presenter.Review>().Set("_DataSystem", Data<DataSystem>());
			Node("Result").AddComponent<Result>().Set("_DataBattle", Data<DataBattle>()).Set("_DataLobby", Data<DataLobby>())
				.Set("_BtnLobby", Button(canvas, "ButtonLobby", null, "Battle again")).Set("_BtnTop", Button(canvas, "ButtonTop", null, "Title"))
				.Set("_BtnVideo", video).Set("_ListAnim", rows)
				.Set("_TextScore", Label(rows[0].transform, "Text")).Set("_TextKillScore", Label(rows[1].transform, "Text"))
				.Set("_TextScoreTotal", Label(rows[2].transform, "Text"));
		}

		/// <summary>The share row: the tweet button (its Share posts the "Share1" text) and a button for each of the Share's other ways.</summary>
		static void ShareButtons(Transform canvas)
		{
			// Share sits on the tweet button, which gets no listener here. The other six buttons
			// bind that Share instance's methods, so it must exist before them.
			var root = Node("Share", canvas, typeof(RectTransform)).transform;
			var tweet = Button(root, "ButtonTweet", null, "Tweet");
			var share = tweet.gameObject.AddComponent<Share>().Set("_TextId", "Share1").Set("_SpriteShare", Sprite("ShareImage"))
				.Set("_ImageSS", Node("ImageSS", root, typeof(RectTransform)).AddComponent<Image>());
			Button(root, "ButtonTweetTextOnly", share.OnTwitterTextOnly, "Tweet text only");
			Button(root, "ButtonTweetImage", share.OnTwitterTextAndImage, "Tweet with image");
			Button(root, "ButtonTweetSS", share.OnTwitterTextAndSS, "Tweet with screenshot");
			Button(root, "ButtonSavePicture", share.OnSavePicture, "Save picture");
			Button(root, "ButtonShareText", share.OnShareText, "Share text");
			Button(root, "ButtonShareImage", share.OnShareTextAndImage, "Share with image");
		}

		static void RankingScene()
		{
			var canvas = Canvas();
			var name = Label(canvas, "TextName");
			var rank = Label(canvas, "TextRank");
			var coin = Label(canvas, "TextCoin");
			// Content is nested under "List". Its VerticalLayoutGroup stacks the items 10 units
			// apart, with 5 units of padding above and below.
			var content = Node("Content", Node("List", canvas, typeof(RectTransform)).transform, typeof(RectTransform));
			var layout = content.AddComponent<VerticalLayoutGroup>();
			layout.spacing = 10;
			layout.padding = new RectOffset { top = 5, bottom = 5 };
			Button(canvas, "ButtonBack", () => UnityGame.App.Manager.SceneManager.Instance.Change("Top"), "Back");
			Node("Ranking").AddComponent<Ranking>()
				.Set("_TextName", name).Set("_TextRank", rank).Set("_TextCoin", coin)
				.Set("_Content", content.transform).Set("_PrefabItem", Resources.Load<GameObject>("RankingItem"))
				.Set("_PrefabItemL", Resources.Load<GameObject>("RankingItemL"))
				.Set("_SpriteRanking", Enumerable.Range(1, 3).Select(x => Sprite("RankingNo" + x)).ToArray());
		}

		/// <summary>A line of the board: the large one shows the rank as a picture, the small one as text in its Layout.</summary>
		static GameObject RankingItem(bool large)
		{
			var item = Node(large ? "ItemL" : "Item", null, typeof(RectTransform));
			((RectTransform)item.transform).sizeDelta = new Vector2(600, large ? 120 : 80);
			// Labels go straight under the item by default. A small item moves them into its
			// Layout, after its TextRank.
			var names = item.transform;
			if (large)
			{
				Node("ImageRank", item.transform, typeof(RectTransform)).AddComponent<Image>();
			}
			else
			{
				names = Node("Layout", item.transform, typeof(RectTransform)).transform;
				Label(names, "TextRank");
			}
			Label(names, "TextName");
			// TextScore always sits directly under the item, outside Layout.
			Label(item.transform, "TextScore");
			return item;
		}
	}
}
