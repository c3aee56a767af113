/*
 * Tests for the Local and Lobby scenes against the Photon network layer. Start opens a scene with
 * a saved name and the chosen matching class, and can seed rooms first through
 * PhotonHost.CreateRoom. Tests drive the UI with click, type and wait steps, then check the active
 * scene, the joined room's custom properties and popup texts. Some tests also simulate players
 * joining and leaving, or a failed connection.
 */
using System;
using ExitGames.Client.Photon;

using UnityEngine.UI;
using UnityGame.App.Manager;
using UnityGame.App.Network;
using UnityGame.Data;
using Xunit;

namespace Tests
{
	public class LobbyTests
	{
		/// <summary>
		/// The Unity scene name, which differs from the game's own SceneManager used further down.
		/// </summary>
		static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

		/// <summary>A saved name, then the scene in that matching class.</summary>
		static Play Start(string scene, MatchingClass matchingClass = MatchingClass.Beginner, Action rooms = null)
		{
			// The setup callback runs before the scene starts, so rooms seeded here already exist
			// when matching begins.
			return Play.Named(scene, () => { Config.MatchingClass = matchingClass; rooms?.Invoke(); });
		}

		/// <summary>
		/// Rank rooms list only their Class property in the lobby, which is what matching filters
		/// on.
		/// </summary>
		static void RankRoom(MatchingClass c, string master) => PhotonHost.CreateRoom(null,
			new RoomOptions { MaxPlayers = 4, CustomRoomProperties = new Hashtable { ["Class"] = (int)c }, CustomRoomPropertiesForLobby = new[] { "Class" } }, master);

		/// <summary>
		/// Local rooms expose Local and Password to the lobby so a member can find a room by its
		/// password.
		/// </summary>
		static void LocalRoom(string password, params string[] players) => PhotonHost.CreateRoom(null,
			new RoomOptions { MaxPlayers = 4, CustomRoomProperties = new Hashtable { ["Local"] = true, ["Password"] = password }, CustomRoomPropertiesForLobby = new[] { "Local", "Password" } }, players);

		[Fact]
		public void LocalLeader_StagePasswordLobby_CreatesARoomWithThePassword()
		{
			using var play = Start("Local").Do("wait 1", "click LocalMenu/UI/ButtonLeader", "click LocalStage/UI/List/Item0", "click LocalStage/UI/ButtonDecide",
				"type LocalPassword/UI/Input ");
			Assert.False(Host.Shell.Find<Button>("LocalPassword/UI/ButtonDecide").interactable);
			play.Do("type LocalPassword/UI/Input 1234", "click LocalPassword/UI/ButtonDecide", "wait 2");
			Assert.Equal("Lobby", Scene);
			Assert.True(PhotonNetwork.inRoom);
			Assert.Equal("1234", PhotonNetwork.room.CustomProperties["Password"]);
			// The chosen password is also written to the save.
			Assert.Equal("1234", SaveManager.Instance.Game.LocalBattle.Password);
		}

		[Fact]
		public void LocalMenu_Back_OpensTheTitle()
		{
			using var play = Start("Local").Do("wait 1", "click LocalMenu/UI/ButtonBack", "wait 2");
			Assert.True(UnityGame.App.Manager.SceneManager.Instance.IsExist("Top"));
			Assert.Null(Host.Shell.Find<Button>("LocalMenu/UI/ButtonBack"));
		}

		[Fact]
		public void LocalMember_JoinsTheRoomWithThePassword_ElseReturnsWithErrorLocal1()
		{
			using var play = Start("Local").Do("wait 1", "click LocalMenu/UI/ButtonMember", "type LocalPasswordMember/UI/Input 99", "click LocalPasswordMember/UI/ButtonDecide", "wait 3");
			Assert.Equal("Local", Scene);
			// The first search fails because no room exists yet; the room is then seeded and the
			// same password retried.
			Assert.Equal("No room has this password.", play.Text("MessagePopup/UI/Text"));
			LocalRoom("99", "Bob");
			// The input still holds 99 from the first try, so decide is pressed again without
			// retyping.
			play.Do("click MessagePopup/UI/ButtonCenter", "click LocalMenu/UI/ButtonMember", "click LocalPasswordMember/UI/ButtonDecide", "wait 3");
			Assert.Equal("Lobby", Scene);
			// The count of 2 is the seeded player plus this client.
			Assert.Equal(2, PhotonNetwork.room.PlayerCount);
		}

		[Fact]
		public void LocalLeader_PasswordInUse_ReturnsWithErrorLocal2()
		{
			// Creating a room with a password that a listed room already uses keeps the player in
			// Local with an error.
			using var play = Start("Local", rooms: () => LocalRoom("1234", "Bob")).Do("wait 1", "click LocalMenu/UI/ButtonLeader", "click LocalStage/UI/List/Item0", "click LocalStage/UI/ButtonDecide",
				"type LocalPassword/UI/Input 1234", "click LocalPassword/UI/ButtonDecide", "wait 3");
			Assert.Equal("Local", Scene);
			Assert.Equal("A room with this password already exists.", play.Text("MessagePopup/UI/Text"));
		}

		[Fact]
		public void FailedConnection_LocalShowsError1_RankShowsError2WhoseButtonReturnsToTop()
		{
			// The variable makes connection fail for this test only; the finally block clears it
			// so later tests connect normally.
			Environment.SetEnvironmentVariable("PHOTON_FAIL_CONNECT", "1");
			try
			{
				// The local session is disposed before the rank one starts, so each failure is
				// seen in isolation.
				using (var local = Start("Local").Do("wait 1", "click LocalMenu/UI/ButtonMember", "type LocalPasswordMember/UI/Input 5", "click LocalPasswordMember/UI/ButtonDecide", "wait 3"))
					Assert.Equal("Could not connect. Please try again.", local.Text("MessagePopup/UI/Text"));
				using var rank = Start("Lobby").Do("wait 2");
				Assert.Equal("The connection was lost.", rank.Text("MessagePopup/UI/Text"));
				rank.Do("click MessagePopup/UI/ButtonCenter", "wait 2");
				Assert.Equal("Top", Scene);
			}
			finally { Environment.SetEnvironmentVariable("PHOTON_FAIL_CONNECT", null); }
		}

		[Fact]
		public void RankMatch_TriesEachClassFromTheSavedOneUpward_ElseCreatesARoomOfTheSavedClass()
		{
			// With no rooms to join, the client creates a room tagged with its own saved class.
			using (var alone = Start("Lobby", MatchingClass.Intermediate).Do("wait 2"))
				Assert.Equal((int)MatchingClass.Intermediate, PhotonNetwork.room.CustomProperties["Class"]);
			// Saved class Intermediate and rooms at Beginner and Expert: matching skips the lower
			// class and joins the Expert room, which also updates Config.MatchingClass.
			using var play = Start("Lobby", MatchingClass.Intermediate, () => { RankRoom(MatchingClass.Beginner, "Low"); RankRoom(MatchingClass.Expert, "High"); }).Do("wait 3");
			Assert.Equal(MatchingClass.Expert, Config.MatchingClass);
			Assert.Equal("High", PhotonNetwork.masterClient.NickName);
		}

		[Fact]
		public void FullRoom_TheMasterPutsAStageOfTheClassIntoTheRoom_AndStartsTheBattle()
		{
			// Three simulated joins fill the four-player room, which closes it and leads the
			// master to pick a stage.
			using var play = Start("Lobby", MatchingClass.Expert).Do("wait 2", "photon join Bob", "photon join Carol", "photon join Dave");
			Assert.False(PhotonNetwork.room.IsOpen);
			// The chosen stage must list the room's class and set the design id the battle uses.
			var stage = UnityEngine.Resources.Load<DataStage>("Data/DataStage").StageData.Find(x => x.No == Config.StageId);
			Assert.Contains(MatchingClass.Expert, stage.Matching.Class);
			Assert.Equal((int)stage.LocalBattle.Design, Config.DesignId);
			Assert.Equal(Config.StageId, PhotonNetwork.room.CustomProperties["Stage"]);
		}

		[Fact]
		public void LobbySeats_TheOwnNameAndStamp_SpinnersOnEmptySeats_ReplacedAsPlayersComeAndGo()
		{
			using var play = Start("Lobby").Do("wait 2", "click Canvas/Stamps/List/Item1", "wait 1");
			Assert.Equal("Alice", play.Text("LobbyPlayerUI(Clone)/Name"));
			Assert.Equal("Stamp/1", Host.Shell.Find<Image>("LobbyPlayerUI(Clone)/Stamp/Image").sprite.name);
			// The first child of each seat is its spinner, which is active only while the seat is
			// empty.
			bool Spins(int seat) => UnityEngine.GameObject.Find($"Seat{seat}").transform.GetChild(0).gameObject.activeSelf;
			Assert.True(Spins(2) && Spins(3) && Spins(4));
			play.Do("photon join Bob");
			// The first arrival takes seat 2 and leaves seat 3 empty.
			Assert.True(!Spins(2) && Spins(3));
			Assert.Contains("Bob is joined.", play.Log);
			play.Do("photon leave Bob");
			Assert.True(Spins(2));
			Assert.Contains("Bob is left.", play.Log);
		}

		[Fact]
		public void DropAfterJoining_ShowsError2_AndBackLeaves()
		{
			using var play = Start("Lobby").Do("wait 2");
			// Disconnecting after the room is joined stands in for a dropped connection.
			PhotonNetwork.Disconnect();
			play.Do("wait 1");
			Assert.Equal("The connection was lost.", play.Text("MessagePopup/UI/Text"));
			// A separate session checks that the back button leaves the network entirely as well
			// as the scene.
			using var back = Start("Lobby").Do("wait 2", "click Canvas/ButtonBack", "wait 2");
			Assert.Equal("Top", Scene);
			Assert.False(PhotonNetwork.connected);
		}
	}
}
