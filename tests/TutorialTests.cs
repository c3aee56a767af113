/*
 * Plays the tutorial and avatar preview scenes with scripted taps, drags and waits. It checks what
 * the tutorial lets through: paged text that a tap first completes and then turns, only the
 * scripted moves, the single allowed shot, the logged list of standing blocks, and the preview's
 * avatar numbers, facing, muzzle flash and loads. Each text has to be cleared with Pages before
 * the next scripted input is accepted.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityGame.App;
using UnityGame.App.Action.Player;
using UnityGame.App.Manager;
using UnityGame.Utility;
using Xunit;

namespace Tests
{
	public class TutorialTests
	{
		static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		static Vector3 Player => GameObject.FindWithTag("Player1").transform.position;

		/// <summary>
		/// Unity's Vector3 equality compares within a small tolerance, so positions built from
		/// float offsets still match.
		/// </summary>
		static void Near(Vector3 want, Vector3 actual) => Assert.True(want == actual, $"{want} != {actual}");

		/// <summary>A text's three pages, each finished and turned by a tap, after it has opened.</summary>
		static readonly string[] Pages = { "wait 2", "tap", "tap", "tap", "tap", "tap", "tap", "wait 1" };

		/// <summary>
		/// Resets the network Config before loading the scene, so each tutorial test starts from
		/// the same settings whatever ran before.
		/// </summary>
		static Play Tutorial()
		{
			UnityGame.App.Network.Config.Reset();
			return new Play("Tutorial");
		}

		[Fact]
		public void Tutorial_PlayedThrough_SavesIsTutorial_AndGoesToTop()
		{
			// With Config reset, Boot must lead to the tutorial. The script clears three texts,
			// each followed by its moves, and the last two also by a shot.
			using var play = new Play("Boot", setup: UnityGame.App.Network.Config.Reset).Do("wait 1");
			Assert.Equal("Tutorial", Scene);
			play.Do(Pages).Do("drag 0 50", "wait 1", "drag 50 0", "wait 1")
				.Do(Pages).Do("tap", "wait 1", "drag 50 0", "wait 1", "drag 50 0", "wait 1")
				.Do(Pages).Do("tap", "wait 1", "drag 50 0", "wait 1", "drag 50 0", "wait 3");
			Assert.Equal("Top", Scene);
			Assert.True(SaveManager.Instance.Config.IsTutorial);
		}

		[Fact]
		public void ATap_FinishesThePage_BeforeTurningIt()
		{
			using var play = Tutorial().Do("wait 1.5");
			var text = "Canvas/MessageWindow0/Text";
			// xUnit's StartsWith takes the prefix first, so this checks that the shown text is a
			// prefix of the full page, while NotEqual shows it is still being typed.
			Assert.StartsWith(play.Text(text), TextData.Get("Tutorial1_1"));
			Assert.NotEqual(TextData.Get("Tutorial1_1"), play.Text(text));
			play.Do("tap");
			Assert.Equal(TextData.Get("Tutorial1_1"), play.Text(text));
			play.Do("tap");
			Assert.StartsWith(play.Text(text), TextData.Get("Tutorial1_2"));
			Assert.NotEqual(TextData.Get("Tutorial1_2"), play.Text(text));
		}

		[Fact]
		public void Moves_TheTutorialDoesNotAllow_AreIgnored()
		{
			// A drag made while the first text is open must not move the player.
			using var play = Tutorial().Do("drag 0 50", "wait 1");
			Near(new Vector3(1.5f, 0, 6.5f), Player);
			play.Do(Pages).Do("drag 50 0", "wait 1", "drag 0 -50", "wait 1");
			Near(new Vector3(1.5f, 0, 6.5f), Player);
			// Up and then right each move one unit, from (1.5, 6.5) to (2.5, 7.5). A right before
			// the up, a down, or a later left is ignored.
			play.Do("drag 0 50", "wait 1", "drag 50 0", "wait 1");
			Near(new Vector3(2.5f, 0, 7.5f), Player);
			play.Do("drag -50 0", "wait 1");
			Near(new Vector3(2.5f, 0, 7.5f), Player);
		}

		[Fact]
		public void Shots_OnlyWhileTheTutorialAllowsThem()
		{
			using var play = Tutorial().Do(Pages);
			int shots = 0;
			GameObject.FindWithTag("Player1").GetComponent<IShooter>().OnShot().Subscribe(_ => shots++);
			// A tap before the shooting step must not fire.
			play.Do("tap");
			Assert.Equal(0, shots);
			// The second tap right after the allowed shot must not fire again, so the count stays
			// at 1.
			play.Do("drag 0 50", "wait 1", "drag 50 0", "wait 1").Do(Pages).Do("tap", "wait 1", "tap");
			Assert.Equal(1, shots);
			// The block at (3, 0, 7), which is listed before any shot, must be missing from the
			// output afterwards.
			play.Do("click Output");
			Assert.DoesNotContain("{x: 3, y: 0, z: 7}", play.Log.Last());
		}

		[Fact]
		public void BlockList_Output_LogsThePositionsOfTheStandingBlocks()
		{
			using var play = Tutorial().Do("click Output");
			// Dropping empty entries leaves only the ten block lines, each with its four-space
			// indent.
			var lines = play.Log.Last().Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
			Assert.Equal(10, lines.Length);
			Assert.Contains("    - {x: 3, y: 0, z: 7}", lines);
		}

		[Fact]
		public void AvatarPreview_AppliesTheNumbers_FacesByTheDirection_PlacesTheMuzzleFlash_AndALoadReplacesOneStillPending()
		{
			using var play = new Play("AvatarTest");
			string[] Parts() => GameObject.Find("Canvas/Avatar").transform.Cast<Transform>().Select(x => x.name).ToArray();
			Transform Actor(int i) => GameObject.Find("AvatarTest/Actor" + i).transform;
			Assert.Subset(Parts().ToHashSet(), new[] { "Character/1", "Weapon/1", "Option/1" }.ToHashSet());
			for (int i = 0; i < 4; i++)
				Assert.Equal(i, Actor(i).GetComponent<Provider>().StreamAvatarDirection.Value);
			var body = Actor(3).GetComponent<Provider>().Avatar.Body.GetComponent<SpriteRenderer>();
			// Direction 3 reuses the side sprite, flipped on X.
			Assert.Equal("Character/1/Side", body.sprite.name);
			Assert.True(body.flipX);
			Near(new Vector3(0, 1.2f, 0), Actor(0).Find("Effect").localPosition);
			Near(new Vector3(0.9f, -0.7f, 0), Actor(2).Find("Effect").localPosition);
			Assert.True(Actor(2).Find("Effect").gameObject.activeSelf);

			play.Do("type _BodyNo 2", "type _WeaponNo 3", "click ApplyAvatar", "type _IsShowMuzzleFlash false");
			Assert.Subset(Parts().ToHashSet(), new[] { "Character/2", "Weapon/3", "Option/1" }.ToHashSet());
			// Weapon 3's side flash (1.2, 0.1) lowered by 0.8, plus its side offset (0.05, 0) and body 2's hand (0.05, -0.05).
			Near(new Vector3(1.3f, -0.75f, 0), Actor(2).Find("Effect").localPosition);
			Assert.False(Actor(2).Find("Effect").gameObject.activeSelf);

			var avatar = Actor(1).GetComponent<Provider>().Avatar;
			// Both loads are issued without waiting, so the first is still pending when the second
			// starts; after 0.1 s only the second's body, Character/3, may be attached.
			avatar.Load(new AvatarData { Ids = new[] { 1, 3, 1 } });
			avatar.Load(new AvatarData { Ids = new[] { 3, 3, 1 } });
			play.Do("wait 0.1");
			var parts = Actor(1).Cast<Transform>().Select(x => x.name).ToList();
			Assert.Contains("Character/3", parts);
			Assert.DoesNotContain("Character/1", parts);
		}
	}
}
