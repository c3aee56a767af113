/*
 * Tests for the Setting scene's tabs and rows, the message popup, the news notice on the title,
 * interstitial ads and the review prompt after a result. Most tests seed the save or static state
 * in one Play session, then reopen on the kept save. xUnit creates an instance for each test and
 * disposes it, and Dispose clears the NCMB directory variable and the static battle log so one
 * test's state does not leak into the next.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UnityGame.Core.UI;
using Xunit;

namespace Tests
{
	public class SettingTests : IDisposable
	{
		static SaveManager Save => SaveManager.Instance;
		/// <summary>
		/// Returns null when the object is absent, so tests use null to assert that a tab or popup
		/// is hidden.
		/// </summary>
		static string Text(string path) => Host.Shell.Find<Text>(path)?.text;
		const string Msg = "MessagePopup/UI/Text", Left = "MessagePopup/UI/ButtonLeft", Right = "MessagePopup/UI/ButtonRight", Center = "MessagePopup/UI/ButtonCenter";
		const string Visit = "click Canvas/ButtonSetting", Back = "click Canvas/ButtonBack";

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("NCMB_DATA_DIR", null);
			UnityGame.App.Action.BattleLog.Reset();
		}

		[Fact]
		public void SettingTabs_Switch_AndTheOpenedTabIsKeptForTheNextVisit()
		{
			using var play = new Play("Setting").Do("click TabBattleLog/Button");
			// The Setting tab's name row is gone while the battle log tab is open.
			Assert.Null(Text("Setting/UI/Name/TextName"));
			// Leaving and returning reopens the battle log tab, since the chosen tab is kept.
			play.Do(Back, "wait 1", Visit, "wait 1");
			Assert.Equal("0 KOs", Text("BattleLog/UI/Kill/Text"));
			play.Do("click TabSetting/Button");
			Assert.Equal("Name: ", Text("Setting/UI/Name/TextName"));
			Assert.Null(Text("BattleLog/UI/Kill/Text"));
		}

		[Fact]
		public void SettingRows_NameShowNamesSeBgm_AreSavedAndSoundApplied()
		{
			using (var play = new Play("Setting").Do("click TabSetting/Button", "click Name/Button", "type SettingName/UI/Input Bob", "click SettingName/UI/ButtonDecide"))
			{
				Assert.Equal("Name: Bob", Text("Setting/UI/Name/TextName"));
				play.Do("click ShowName/Toggle", "click Bgm/Toggle");
				var se = Host.Shell.Find<AudioSource>("SoundManager/Se");
				// Clearing the clip first shows that toggling SE off plays no sound.
				se.clip = null;
				play.Do("click Se/Toggle");
				Assert.Equal("OFF", Text("Se/Toggle/Text"));
				Assert.Null(se.clip);
				Assert.True(Host.Shell.Find<AudioSource>("SoundManager/Bgm").mute);
			}
			using (new Play("Setting", keepSave: true))
				Assert.Equal(("Bob", false, false, false), (Save.Game.PlayerName, Save.Config.IsShowName, Save.Config.IsSe, Save.Config.IsBgm));
		}

		[Fact]
		public void TutorialRow_FadesOut_ThenChangesToTheTutorialScene()
		{
			using var play = new Play("Setting").Do("click TabSetting/Button", "click Tutorial/Button");
			Assert.Equal("Setting", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			play.Do("wait 1");
			Assert.Equal("Tutorial", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		}

		[Fact]
		public void BattleLog_ShowsTheSavedTotalsRanksKillsAndCounts()
		{
			using (new Play("Setting")) { Save.Game.BattleLog = new SaveManager.BattleLogData { CoinTotal = 1234, Ranking = 7, RankCount = new[] { 4, 3, 2, 1 }, Kill = 9, Count = 10 }; Save.Save(); }
			using var play = new Play("Setting", keepSave: true).Do("click TabBattleLog/Button");
			foreach (var (row, text) in new[] { ("Score", "1234"), ("Rank", "No. 7"), ("Rank1", "4 times"), ("Rank4", "1 times"), ("Kill", "9 KOs"), ("Count", "10 times") })
				Assert.Equal(text, Text($"BattleLog/UI/{row}/Text"));
		}

		[Fact]
		public void MessagePopup_OneAndTwoButtons_CallBack_IsContinueKeepsItOpen()
		{
			using var play = new Play("Setting");
			string heard = null;
			var two = MessagePopup.GetParamTwo("Sure?", "Common_No", "Common_Yes");
			// Setting IsContinue inside the callback keeps the popup open after the right button,
			// so the message is still shown.
			two.Callback1 = () => { heard = "yes"; two.IsContinue = true; };
			UIManager.Instance.Show(nameof(MessagePopup), new PopupParam().SetParam(two));
			play.Do("wait 0.1");
			// A two-button popup has no center button.
			Assert.Equal(("No", "Yes", null), (Text(Left + "/Text"), Text(Right + "/Text"), Text(Center + "/Text")));
			play.Do("click " + Right);
			Assert.Equal(("yes", "Sure?"), (heard, Text(Msg)));
			var one = MessagePopup.GetParamOne("Done");
			one.Callback0 = () => heard = "ok";
			UIManager.Instance.Show(nameof(MessagePopup), new PopupParam().SetParam(one));
			play.Do("wait 0.1");
			Assert.Equal(("OK", null), (Text(Center + "/Text"), Text(Left + "/Text")));
			play.Do("click " + Center);
			Assert.Equal(("ok", null), (heard, Text(Msg)));
		}

		/// <summary>The title with the Information record (none when json is null) and NCMB set up unless off.</summary>
		static Play News(string json, bool on = true)
		{
			// The private static _IsFetch flag is reset through reflection so each test fetches
			// the notice again; it would otherwise stay set for the whole run.
			typeof(Announcement).GetField("_IsFetch", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
			var dir = Path.Combine(Path.GetTempPath(), "unitygame-ncmb");
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "Information.json"), json ?? "[]");
			// Passing on = false clears the variable so the fetch has no data to read.
			Environment.SetEnvironmentVariable("NCMB_DATA_DIR", on ? dir : null);
			return new Play("Top");
		}

		/// <summary>
		/// Builds a one-record JSON list with the given version, info flag and the text Hi.
		/// </summary>
		static string Info(int ver, bool info) => $"[{{\"verAndroid\":{ver},\"infoAndroid\":{(info ? "true" : "false")},\"infoText\":\"Hi\"}}]";

		[Fact]
		public void News_VersionAboveTwo_AsksToUpdate_WithTheStoreLink()
		{
			// Version 3 is above 2, so the popup asks for an update and its center button opens
			// the Play Store page.
			using var play = News(Info(3, true)).Do("click " + Center);
			Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=" + Application.identifier, play.Log);
		}

		[Fact]
		public void News_InfoOn_ShowsItsText_FetchedOncePerRun()
		{
			using var play = News(Info(2, true));
			Assert.Equal("Hi", Text(Msg));
			// After the notice is closed, revisiting the title does not show it again.
			play.Do("click " + Center, Visit, "wait 1", Back, "wait 1");
			Assert.Null(Text(Msg));
		}

		[Fact]
		public void News_NothingWhenInfoOffEmptyOrNotInitialised()
		{
			// The cases are info off, an empty record list, and no data directory.
			foreach (var (json, on) in new[] { (Info(2, false), true), (null, true), (Info(2, true), false) })
				using (News(json, on)) Assert.Null(Text(Msg));
		}

		[Fact]
		public void AdInterstitial_ShowsTheAdEachIntervalVisits_TheCountSaved()
		{
			using (var play = new Play("Top").Do(Visit, "wait 1", Back, "wait 1"))
			{
				Assert.DoesNotContain("Ad: interstitial shown", play.Log);
				play.Do(Visit, "wait 1", Back, "wait 1");
				// Only the second visit shows the ad, exactly once.
				Assert.Single(play.Log, "Ad: interstitial shown");
			}
			// The count returns to 0 after the ad is shown.
			using (new Play("Setting", keepSave: true)) Assert.Equal(0, Save.Game.Ad.InterstitialCount);
		}

		/// <summary>The result of a match at the rank, which makes the saved battles and first places these.</summary>
		static Play AfterMatch(int rank, int battles, int firsts)
		{
			// The result adds one battle and, for first place, one first place, so one less is
			// stored: AfterMatch(1, 10, 1) saves 9 and 0, and the result raises them to 10 and 1.
			using (new Play("Setting")) { Save.Game.BattleLog.Count = battles - 1; Save.Game.BattleLog.RankCount[0] = firsts - (rank == 1 ? 1 : 0); Save.Save(); }
			UnityGame.App.Action.BattleLog.Ranking = rank;
			return new Play("Result", keepSave: true);
		}

		/// <summary>
		/// Takes the latest rectangle ad entry, so it reflects the ad's current state.
		/// </summary>
		static string Rectangle(Play play) => play.Log.FindLast(x => x.StartsWith("Ad: rectangle"));

		[Fact]
		public void Review_AfterAFirstPlace_YesThenRate_OpensTheReviewPage_AdHiddenMeanwhile()
		{
			using var play = AfterMatch(1, 1, 1);
			Assert.Equal("Are you enjoying the game?", Text(Msg));
			// The rectangle ad stays hidden while the prompt is open and returns once it closes.
			Assert.Equal("Ad: rectangle hidden", Rectangle(play));
			play.Do("click " + Right);
			Assert.Equal(("Would you rate it in the store?", "Later", "Rate"), (Text(Msg), Text(Left + "/Text"), Text(Right + "/Text")));
			Assert.Equal("Ad: rectangle hidden", Rectangle(play));
			play.Do("click " + Right);
			Assert.Contains(play.Log, x => x.StartsWith("OpenURL: https://apps.apple.com/app/"));
			Assert.Equal("Ad: rectangle shown", Rectangle(play));
			Assert.Null(Text(Msg));
		}

		[Fact]
		public void Review_No_ThanksThenTheAdReturns()
		{
			using var play = AfterMatch(1, 1, 1).Do("click " + Left);
			Assert.Equal(("Thanks! We will keep making it better.", "OK"), (Text(Msg), Text(Center + "/Text")));
			play.Do("click " + Center);
			Assert.Equal("Ad: rectangle shown", Rectangle(play));
		}

		[Fact]
		public void Review_OnlyOnAFirstPlace_WhenTheFirstPlacesMatchAnEntryWithinItsLimit()
		{
			// 10 battles with 1 first place prompts; 11 battles, 2 first places or a second place
			// does not.
			using (AfterMatch(1, 10, 1)) Assert.NotNull(Text(Msg));
			using (AfterMatch(1, 11, 1)) Assert.Null(Text(Msg));
			using (AfterMatch(1, 10, 2)) Assert.Null(Text(Msg));
			using (AfterMatch(2, 1, 1)) Assert.Null(Text(Msg));
		}
	}
}
