/*
 * Drives the title scene through Play sessions and checks it against the shared SaveManager
 * instance: the first-run name prompt, the avatar, coin and language texts, the battle button and
 * the boot redirect. Several tests write the save in one session and reopen with keepSave so the
 * next session reads it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Manager;
using UnityGame.App.Network;
using UnityGame.Data;
using Xunit;

namespace Tests
{
	public class TitleTests
	{
		static SaveManager Save => SaveManager.Instance;

		[Fact]
		public void FirstRun_AsksForAName_EmptyKeepsDecideDisabled_TheNameIsSaved()
		{
			using (var play = new Play("Top"))
			{
				var decide = Host.Shell.Find<Button>("SettingName/UI/ButtonDecide");
				// The trailing space types an empty name, which must leave the decide button
				// disabled.
				play.Do("type SettingName/UI/Input ");
				Assert.False(decide.interactable);
				play.Do("type SettingName/UI/Input Alice");
				Assert.True(decide.interactable);
				play.Do("click SettingName/UI/ButtonDecide");
				Assert.Equal("Alice", Save.Game.PlayerName);
			}
			// The reopened session checks that the name survives, that the prompt is gone, and
			// that saving a name alone does not mark the tutorial as done.
			using (new Play("Top", keepSave: true))
			{
				Assert.Equal("Alice", Save.Game.PlayerName);
				Assert.Null(GameObject.Find("SettingName/UI/ButtonDecide"));
				Assert.False(Save.Config.IsTutorial);
			}
		}

		[Fact]
		public void Title_ShowsTheSavedAvatar_CoinsAndTextsByLanguage()
		{
			using var play = new Play("Top");
			var parts = new System.Collections.Generic.List<string>();
			foreach (Transform part in GameObject.Find("Canvas/Avatar").transform) parts.Add(part.name);
			Assert.Contains("Character/1", parts);
			Assert.Contains("Weapon/1", parts);
			Assert.Equal("Battle", play.Text("Canvas/ButtonBattle/Text"));
			Assert.Equal("Logo_en", GameObject.Find("Canvas/Logo").GetComponent<Image>().sprite.name);
			// Changing Coin while the scene is open must update the label at once, so 42 shows as
			// "42".
			Save.Coin = 42;
			Assert.Equal("42", play.Text("Canvas/Coin/Text"));
		}

		[Theory]
		[InlineData(SystemLanguage.Japanese, "Logo_ja")]
		[InlineData(SystemLanguage.ChineseSimplified, "Logo_cn")]
		[InlineData(SystemLanguage.ChineseTraditional, "Logo_tw")]
		public void ImageSetter_PicksTheImageOfTheLanguage(SystemLanguage language, string sprite)
		{
			// The language is set back to English in finally because the other tests expect the
			// English texts and the Logo_en sprite.
			Application.systemLanguage = language;
			try
			{
				using (new Play("Top")) Assert.Equal(sprite, GameObject.Find("Canvas/Logo").GetComponent<Image>().sprite.name);
			}
			finally { Application.systemLanguage = SystemLanguage.English; }
		}

		[Fact]
		public void BattleButton_PlaysDecide_AndTakesTheMatchingClassFromTheCoinTotal()
		{
			// Saving a name here keeps the next session off the name prompt.
			using (new Play("Top")) { Save.Game.PlayerName = "Bob"; Save.Game.BattleLog.CoinTotal = 5000; Save.Save(); }
			using var play = new Play("Top", keepSave: true);
			// Starting from Beginner shows that the click derives the class from the coin total of
			// 5000, giving Advanced, rather than keeping the old one.
			Config.MatchingClass = MatchingClass.Beginner;
			play.Do("click Canvas/ButtonBattle");
			Assert.Equal(MatchingClass.Advanced, Config.MatchingClass);
			Assert.Equal("Decide", Host.Shell.Find<AudioSource>("SoundManager/Se").clip.name);
		}

		[Fact]
		public void Boot_OpensTheTitle_OnceTheTutorialIsDone()
		{
			// With IsTutorial saved, Boot must reach Top within one second instead of the
			// tutorial.
			using (new Play("Top")) { Save.Config.IsTutorial = true; Save.Save(); }
			using var play = new Play("Boot", keepSave: true).Do("wait 1");
			Assert.Equal("Top", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		}
	}
}
