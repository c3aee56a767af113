/*
 * Tests for the Awards and Result scenes and the ranking board. Match writes what a finished
 * battle leaves in the static BattleLog and Config, and it must run before the scene opens. The
 * tests then check the payout texts, the saved log, reward badges, ads, sharing and the ranking
 * list. Some point NCMB_DATA_DIR at a temp folder that serves the ranking records and clear it
 * afterwards.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Action;
using UnityGame.App.Manager;
using UnityGame.App.Network;
using UnityGame.App.Scene;
using UnityGame.Data;
using Xunit;

namespace Tests
{
	public class ResultTests
	{
		static SaveManager Save => SaveManager.Instance;
		static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		/// <summary>
		/// Unclaimed reward count from the SDK; tests compare it before and after a result.
		/// </summary>
		static int Badges => RakutenReward.GetInstance().GetUnclaimedCount();
		static string Dir => Application.persistentDataPath;

		/// <summary>What the battle leaves behind.</summary>
		static void Match(int ranking, int kill, int players, bool rank)
		{
			BattleLog.Ranking = ranking; BattleLog.Kill = kill; BattleLog.PlayerNum = players;
			// Rank matches are always set at the Beginner class; local matches use the password
			// 1234.
			if (rank) Config.SetRank(MatchingClass.Beginner); else Config.SetLocal("1234");
			Config.MatchingClass = MatchingClass.Beginner;
		}

		/// <summary>The awards, tapped through to the result, its rewards all shown.</summary>
		static Play Result() => new Play("Awards").Do("tap", "wait 3");

		static bool Active(string path) => GameObject.Find(path) != null;

		[Fact]
		public void Awards_ShowsThePodiumForThePlace_AndATapAfterTheHeldPressGoesToTheResult()
		{
			Match(2, 0, 4, rank: true);
			// The mouse button is held from the start, so releasing it must not count as a tap.
			using var play = new Play("Awards", setup: () => Input.SetMouseButton(true));
			Assert.Equal("Podium2", GameObject.Find("Canvas/Podium").GetComponent<Image>().sprite.name);
			Assert.True(Active("Canvas/Light") && Active("Canvas/Effect2") && !Active("Canvas/Bg"));
			Assert.Equal("Win", Host.Shell.Find<AudioSource>("SoundManager/Bgm").clip.name);
			play.Do("release", "wait 1");
			// The release alone leaves the Awards scene; only a fresh tap moves on.
			Assert.Equal("Awards", Scene);
			play.Do("tap", "wait 1");
			Assert.Equal("Result", Scene);
		}

		[Fact]
		public void Awards_FourthIsSadOnTheBackground_AndMovesOnAfterFiveSeconds()
		{
			Match(4, 0, 4, rank: true);
			using var play = new Play("Awards");
			Assert.True(Active("Canvas/Bg") && !Active("Canvas/Light") && !Active("Canvas/Effect1"));
			Assert.True(GameObject.Find("Canvas/Avatar").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("IsSad"));
			Assert.Equal("Lose", Host.Shell.Find<AudioSource>("SoundManager/Se").clip.name);
			// After 4 seconds the scene is still Awards; 1.5 more passes the five-second mark and
			// moves on.
			play.Do("wait 4");
			Assert.Equal("Awards", Scene);
			play.Do("wait 1.5");
			Assert.Equal("Result", Scene);
		}

		[Fact]
		public void Result_PaysRankAndKillCoins_SavesTheLog_BadgesTheRankMatch_AndTheLobbyTakesTheClass()
		{
			Match(2, 1, 4, rank: true);
			int badges = Badges;
			using var play = Result();
			// The place pays 60 and the single KO pays 10, for a total of 70.
			Assert.Equal(new[] { "60", "10", "70" }, new[] { play.Text("Canvas/Place/Text"), play.Text("Canvas/KOs/Text"), play.Text("Canvas/Coins/Text") });
			var log = Save.Game.BattleLog;
			// Second place in a four-player match counts as a loss and is logged at RankCount
			// index 1.
			Assert.Equal((1, 0, 1, 1, 1, 70), (log.Count, log.Win, log.Lose, log.RankCount[1], log.Kill, log.CoinTotal));
			Assert.Equal(0, Save.Game.LocalBattle.Count);
			Assert.Contains("\"Coin\":70", File.ReadAllText(Path.Combine(Dir, "save.json")));
			// The static ranking is cleared once the result has been recorded.
			Assert.Equal(0, BattleLog.Ranking);
			Assert.Equal(badges + 1, Badges);
			Assert.Contains("Ad: rectangle shown", play.Log);
			// Raising the saved total before leaving makes the lobby take the Advanced class
			// instead of the Beginner class that was played.
			log.CoinTotal = 5000;
			play.Do("click Canvas/ButtonLobby", "wait 1.5");
			Assert.Equal("Lobby", Scene);
			Assert.Equal(MatchingClass.Advanced, Config.MatchingClass);
		}

		[Fact]
		public void Ranking_PostsTheScore_ShowsTheRankAndTheBoardBestFirst()
		{
			var ncmb = Directory.CreateTempSubdirectory().FullName;
			Environment.SetEnvironmentVariable("NCMB_DATA_DIR", ncmb);
			try
			{
				using (new Play("Top")) { Save.Game.PlayerName = "Me"; Save.Game.BattleLog.CoinTotal = 100; Save.Save(); }
				// Stored scores are 500, 50, 300 and 10; the player's 100 ranks third, giving five
				// rows.
				File.WriteAllText(Path.Combine(ncmb, "Ranking.json"), "[{\"guid\":\"a\",\"name\":\"Ann\",\"score\":500},"
					+ "{\"guid\":\"b\",\"name\":\"Ben\",\"score\":50},{\"guid\":\"c\",\"name\":\"Cat\",\"score\":300},{\"guid\":\"d\",\"name\":\"Dan\",\"score\":10}]");
				// Two visits check that posting again does not add a second row for the player.
				for (int visit = 0; visit < 2; visit++)
				{
					using var play = new Play("Top", keepSave: true).Do("click Canvas/ButtonRanking", "wait 2");
					Assert.Equal("No. 3", play.Text("Canvas/TextRank"));
					Assert.Equal(3, Save.Game.BattleLog.Ranking);
					var content = GameObject.Find("Canvas/List/Content").transform;
					Assert.Equal(5, content.childCount);
					// Only the top three rows use rank images; lower rows show their rank as text
					// under Layout.
					Assert.Equal("RankingNo1", content.GetChild(0).Find("ImageRank").GetComponent<Image>().sprite.name);
					Assert.Equal("Me", content.GetChild(2).Find("TextName").GetComponent<Text>().text);
					Assert.Equal("No. 4", content.GetChild(3).Find("Layout/TextRank").GetComponent<Text>().text);
					Assert.Equal("10", content.GetChild(4).Find("TextScore").GetComponent<Text>().text);
					// The expected height is 3 * 120 + 2 * 80 + 4 * 10 + 10 = 570.
					Assert.Equal(3 * 120 + 2 * 80 + 4 * 10 + 10f, ((RectTransform)content).sizeDelta.y);
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("NCMB_DATA_DIR", null);
				Directory.Delete(ncmb, true);
			}
		}

		[Fact]
		public void Share_TweetsTheText_TheScreenshotAsPng_AndSavesThePicture()
		{
			// The image tweet takes a screenshot, saves it as share.png in persistentDataPath and
			// shows it as a sprite.
			using var play = new Play("Result").Do("click Canvas/Share/ButtonTweet", "click Canvas/Share/ButtonTweetSS");
			Assert.Contains("OpenURL: https://twitter.com/intent/tweet?text=Come%20battle%20with%20me%21", play.Log);
			Assert.Equal("share.png", GameObject.Find("Canvas/Share/ImageSS").GetComponent<Image>().sprite.name);
			Assert.Contains("Share image: " + Path.Combine(Dir, "share.png"), play.Log);
			play.Do("click Canvas/Share/ButtonSavePicture");
			// Saving the picture writes the first gallery file as 1.png.
			Assert.True(File.Exists(Path.Combine(Dir, "Gallery", "1.png")));
		}

		[Fact]
		public void Video_DoublesTheCoinsOnlyOnce_AndTheResultLeftNoLongerHearsTheAd()
		{
			Match(1, 0, 4, rank: true);
			using var play = Result();
			var video = Host.Shell.Find<Button>("Canvas/ButtonVideo");
			// A second click leaves the coins doubled only once: 100 for first place becomes 200.
			play.Do("click Canvas/ButtonVideo", "click Canvas/ButtonVideo");
			Assert.Equal("200", play.Text("Canvas/Coins/Text"));
			Assert.Equal((200, 200), (Save.Coin, Save.Game.BattleLog.CoinTotal));
			play.Do("click Canvas/ButtonTop", "wait 1.5");
			Assert.Equal("Top", Scene);
			// StreamLoad is cast to its concrete ReactiveProperty so the test can push a value; it
			// is reset in the finally block so later tests still see a loaded ad.
			var loaded = (UniRx.ReactiveProperty<bool>)UnityGame.Ad.AdVideo.StreamLoad;
			try
			{
				loaded.Value = false;
				// The button from the left result keeps its state, showing its subscription ended
				// with the scene.
				Assert.True(video.interactable);
			}
			finally { loaded.Value = true; }
		}

		[Fact]
		public void LocalMatch_ReadsTheLocalTableShiftedByPlayers_ClampsKills_CountsTheLocalLog_WithoutABadge()
		{
			Match(1, 9, 3, rank: false);
			int badges = Badges;
			using var play = Result();
			// With three players, first place pays 30, and the nine KOs pay only 40.
			Assert.Equal(("30", "40"), (play.Text("Canvas/Place/Text"), play.Text("Canvas/KOs/Text")));
			// The local log keeps the raw nine kills even though the KO pay is limited.
			Assert.Equal((1, 1, 9), (Save.Game.LocalBattle.Count, Save.Game.LocalBattle.RankCount[0], Save.Game.LocalBattle.Kill));
			Assert.Equal((1, 1), (Save.Game.BattleLog.Count, Save.Game.BattleLog.Win));
			// A local match leaves the badge count unchanged.
			Assert.Equal(badges, Badges);
			play.Do("click Canvas/ButtonLobby", "wait 1.5");
			// Returning from a local result hands the Local scene a parameter that selects both
			// connect types.
			Assert.Equal(Local.ConnectType.Both, (SceneManager.Instance.Param as Local.SceneParam)?.ConnectType);
		}

		[Fact]
		public void Ranking_AFailedPost_KeepsTheSavedRankShown()
		{
			// With no data directory the ranking post fails.
			Environment.SetEnvironmentVariable("NCMB_DATA_DIR", null);
			using (new Play("Top")) { Save.Game.BattleLog.Ranking = 7; Save.Save(); }
			using var play = new Play("Ranking", keepSave: true).Do("wait 1");
			Assert.Equal("No. 7", play.Text("Canvas/TextRank"));
			Assert.Equal(0, GameObject.Find("Canvas/List/Content").transform.childCount);
			// The banner ad is not shown when the post fails.
			Assert.DoesNotContain("Ad: banner shown", play.Log);
		}
	}
}
