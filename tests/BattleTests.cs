/*
 * Drives the game through scripted Play sessions and then checks where the player is, what the UI
 * shows, which scene and music are active, and the BattleLog counters. Offline tests start through
 * Battle(), which resets the static network Config before loading the Battle scene. Online tests
 * go through the Lobby, where three named remote players join, and use PhotonHost to create their
 * copies, feed them serialized state and send RPCs. Player and Scene are looked up again on every
 * read, so each assertion sees the state after the last Do or Run step.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityGame.App.Action;
using UnityGame.App.Action.Shell;
using UnityGame.App.Manager;
using Xunit;

namespace Tests
{
	public class BattleTests
	{
		static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		/// <summary>
		/// Found by tag on every read, and ?. turns a destroyed player into null, which the tests
		/// use to check that the player is gone.
		/// </summary>
		static Transform Player => GameObject.FindWithTag("Player1")?.transform;

		/// <summary>The battle offline, on the first stage.</summary>
		static Play Battle()
		{
			// Config is static, so resetting it first keeps values such as a DesignId set by an
			// earlier test from carrying into this battle.
			UnityGame.App.Network.Config.Reset();
			return new Play("Battle");
		}

		/// <summary>A shell of another player, fired into the local one.</summary>
		static void Hit(int damage)
		{
			// Spawned 0.3 above and 0.3 behind the player, then sent forward along +z, so it flies
			// into the player within the 0.3 s run below.
			var shell = Object.Instantiate(Resources.Load<GameObject>("Shell"), Player.position + new Vector3(0, 0.3f, -0.3f), Quaternion.identity);
			shell.GetComponent<Shell>().SetParam(new Shell.Param { Dir = Vector3.forward, ID = 2, Life = 1, Damage = damage });
			EngineLoop.Run(0.3f);
		}

		[Fact]
		public void Offline_TheCountdownStartsPlay_DragMovesCellByCell_BlocksAndWallsStop_AShotBreaksABlock()
		{
			using var play = Battle().Do("drag 50 0");
			// This drag comes before the countdown ends, so the player is still on the start cell
			// (1.5, 1.5).
			Assert.True(Player.position == new Vector3(1.5f, 0, 1.5f));
			play.Do("wait 5", "drag 50 0", "wait 1", "drag 50 0", "wait 1");
			// After the countdown one drag moves one cell to x 2.5, and the second drag is stopped
			// by a block.
			Assert.True(Player.position == new Vector3(2.5f, 0, 1.5f));
			play.Do("tap", "wait 1", "drag 50 0", "wait 1");
			// The tap's shot breaks the block, so the next drag reaches x 3.5.
			Assert.True(Player.position == new Vector3(3.5f, 0, 1.5f));
			play.Do("drag -50 0", "wait 1", "drag -50 0", "wait 1", "drag -50 0", "wait 1", "drag -50 0", "wait 1");
			// Four drags left go 3.5 → 2.5 → 1.5, and the wall stops the last two, so the player
			// ends on the start cell.
			Assert.True(Player.position == new Vector3(1.5f, 0, 1.5f));
		}

		[Fact]
		public void AWarp_TakesThePlayerToItsPair_AndOutToTheOpenSide()
		{
			using var play = Battle().Do("wait 5", "drag 0 50", "wait 1", "drag 50 0", "wait 1", "drag 0 50", "wait 1");
			// Three single-cell moves end at (6.5, 6.5), far from the start, which shows that the
			// warp carried the player to its pair.
			Assert.True(Player.position == new Vector3(6.5f, 0, 6.5f));
			Assert.Equal(0, Player.GetComponent<UnityGame.App.Provider>().StreamAvatarDirection.Value);
		}

		[Fact]
		public void TheBattleShows_Facing_CliffSprites_AndTheDesignsMusic()
		{
			UnityGame.App.Network.Config.Reset();
			// Set after Reset and before the Play, so the battle is built with design 1, whose
			// music is expected to be Battle2.
			UnityGame.App.Network.Config.DesignId = 1;
			using var play = new Play("Battle").Do("wait 5", "drag 0 50", "wait 1");
			Assert.Equal(0, Player.GetComponent<UnityGame.App.Provider>().StreamAvatarDirection.Value);
			Assert.All(Object.FindObjectsOfType<UnityGame.App.Action.Presenter.Cliff>(), x => Assert.NotNull(x.GetComponent<SpriteRenderer>().sprite));
			Assert.Equal("Battle2", Host.Shell.Find<AudioSource>("SoundManager/Bgm").clip.name);
		}

		[Fact]
		public void LongTap_FiresAgainAndAgain_NoFasterThanTheInterval()
		{
			using var play = Battle().Do("wait 5", "drag 0 50", "wait 1", "press", "wait 0.6");
			int shells = 0;
			// Subscribed only after 0.6 s of holding, so the earlier shots are not counted; the
			// range 3 to 5 allows for where the fire timer stands when counting begins.
			Player.GetComponent<UnityGame.App.Action.Player.IShooter>().OnShot().Subscribe(_ => shells++);
			play.Do("wait 2", "release");
			Assert.InRange(shells, 3, 5);
		}

		[Fact]
		public void Shells_LowerTheVitality_AtZeroThePlayerIsGone_AndLoses()
		{
			using var play = Battle().Do("wait 5");
			float rate = 0;
			var vitality = Player.GetComponent<IVitality>();
			vitality.OnChangeRate().Subscribe(x => rate = x);
			Hit(30);
			// 30 damage leaves a rate of 0.7, checked to 3 decimals, which matches a full vitality
			// of 100; Hit(100) below then removes the player.
			Assert.Equal(0.7f, rate, 3);
			Hit(100);
			Assert.Null(Player);
			play.Do("wait 1");
			Assert.True(play.Shown("Canvas/Result/UI/Lose"));
		}

		[Fact]
		public void Offline_TheClockCountsDown_HurryUp_SuddenDeath_ThenAwards_AndTheMapChoiceIsKept()
		{
			using (var play = Battle().Do("click Canvas/MiniMap/ButtonMap", "wait 65.3"))
			{
				// 65.3 s covers the countdown and about a minute of play, so the clock reads 1:00
				// with Hurry up and the sudden-death music on.
				Assert.Equal("1:00", play.Text("Canvas/Time/Text"));
				Assert.True(play.Shown("Canvas/Time/Hurryup/Text"));
				Assert.Equal("Suddendeath", Host.Shell.Find<AudioSource>("SoundManager/Bgm").clip.name);
				play.Do("wait 60");
				// Another 60 s runs the clock out, and the local player is gone by then.
				Assert.Null(Player);
				play.Do("tap", "wait 3");
				Assert.Equal("Awards", Scene);
				Assert.Equal(0, BattleLog.Kill);
				play.Do("tap", "wait 2");
			}
			// keepSave keeps the map choice made above, so the minimap opens with its close button
			// instead of the map button.
			using (new Play("Battle", keepSave: true).Do("wait 1"))
			{
				Assert.Null(Host.Shell.Find<UnityEngine.UI.Button>("MiniMap/ButtonMap"));
				Assert.NotNull(Host.Shell.Find<UnityEngine.UI.Button>("MiniMap/ButtonClose"));
			}
		}

		[Fact]
		public void FromTheLobby_TheMatchStartsAfterTheReadyTimeout_TheLastOneStandingWins()
		{
			using var play = Joined();
			Assert.Equal("Battle", Scene);
			Assert.Equal(4, BattleLog.PlayerNum);
			// The ready timeout and the countdown pass in these 12 s, so the two-minute clock has
			// just started at 1:59.
			play.Do("wait 12");
			Assert.Equal("1:59", play.Text("Canvas/Time/Text"));
			play.Do("photon leave Bob", "photon leave Carol");
			Assert.False(play.Shown("Canvas/Result/UI/Win"));
			// Bob and Carol leaving still leaves Dave, so there is no win until Dave leaves too
			// and the local player is last, ranked 1.
			play.Do("photon leave Dave");
			Assert.True(play.Shown("Canvas/Result/UI/Win"));
			Assert.Equal(1, BattleLog.Ranking);
		}

		/// <summary>The battle loaded from the lobby with three remote players.</summary>
		static Play Joined() => Play.Named("Lobby").Do("wait 2", "photon join Bob", "photon join Carol", "photon join Dave", "wait 3");

		/// <summary>That match, started.</summary>
		static Play Online() => Joined().Do("wait 13");

		[Fact]
		public void DyingWithOthersStanding_RanksOneAfterThem()
		{
			// With Dave gone, the local player, Bob and Carol remain; dying while the other two
			// stand ranks the local player 3.
			using var play = Online().Do("photon leave Dave");
			Hit(100);
			Assert.True(play.Shown("Canvas/Result/UI/Lose"));
			Assert.Equal(3, BattleLog.Ranking);
		}

		[Fact]
		public void DisconnectedBeforeTheEnd_ShowsError2_ThenTheTitle()
		{
			using var play = Online();
			// Called directly rather than through a Play step, as a loss of the connection in the
			// middle of the match.
			PhotonNetwork.Disconnect();
			play.Do("wait 1");
			Assert.Equal("The connection was lost.", play.Text("MessagePopup/UI/Text"));
			play.Do("click MessagePopup/UI/ButtonCenter", "wait 2");
			Assert.Equal("Top", Scene);
		}

		[Fact]
		public void Online_OthersCopiesFollowTheirOwners_TheirShellsHit_AKillCounts_AndALeaveMovesNoSlot()
		{
			using var play = Online();
			float rate = 0;
			Player.GetComponent<IVitality>().OnChangeRate().Subscribe(x => rate = x);
			// Creates a copy owned by the named remote player and feeds it state; the 2 shows up
			// as bob's BodyData.No below, and a later call with 0 in place of 100 counts as Dave's
			// death.
			GameObject Copy(string owner, Vector3 pos)
			{
				var copy = PhotonHost.Instantiate(owner, "Player", Vector3.zero, Quaternion.identity);
				PhotonHost.Serialize(copy, 2, 3, 1, 100, pos, Vector3.back);
				return copy;
			}
			var bob = Copy("Bob", new Vector3(6.5f, 0, 7.5f));
			Copy("Carol", new Vector3(7.5f, 0, 1.5f));
			var dave = Copy("Dave", new Vector3(1.5f, 0, 2.5f));
			Assert.True(bob.transform.position == new Vector3(6.5f, 0, 7.5f));
			var shell = PhotonHost.Instantiate("Bob", "Shell", Player.position + new Vector3(0, 0.3f, -0.3f), Quaternion.identity);
			// Arguments like Hit's Param (direction forward, 2, life 1, damage 30), so Bob's shell
			// takes the player's rate to 0.7.
			PhotonHost.RPC(shell, nameof(RPCReceiver.OnReceiveRPC), nameof(Shell), Vector3.forward, 2, 1f, 30);
			play.Do("wait 0.3");
			Assert.Equal(0.7f, rate, 3);
			Assert.Equal(2, bob.GetComponent<UnityGame.App.Provider>().Avatar.BodyData.No);
			// The tap fires toward Dave, who was placed one cell ahead of the start cell; Dave's
			// owner then reports 0, and the kill is counted for the local player.
			play.Do("tap");
			PhotonHost.Serialize(dave, 2, 3, 1, 0, dave.transform.position, Vector3.back);
			play.Do("wait 0.2");
			Assert.Equal(1, BattleLog.Kill);
			play.Do("photon leave Bob");
			// Carol still stands, so Bob leaving doesn't end the match in a win.
			Assert.False(play.Shown("Canvas/Result/UI/Win"));
		}
	}
}
