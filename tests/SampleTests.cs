/*
 * Tests for the reward SDK sample scenes Main and Missions. Each button shows a toast that Play
 * records in its log, and the tests compare it with values read back from the SDK. The SDK
 * singleton keeps its state between tests, so tests read before values or first force the
 * notification UI into a known state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	public class SampleTests
	{
		static RakutenReward Sdk => RakutenReward.GetInstance();

		[Fact]
		public void ControlBoard_ButtonsToastTheSdkValues()
		{
			using var play = new Play("Main").Do("click Canvas/SessionStatus", "click Canvas/UnclaimedCount", "click Canvas/CurrentPoint",
				"click Canvas/RewardFeature", "click Canvas/SDKVersion", "click Canvas/Portal", "click Canvas/Signin", "click Canvas/SigninStatus");
			Assert.Contains("Toast: Status: Online", play.Log);
			// Expected toasts are built from live SDK getters, not fixed numbers, because earlier
			// tests change them.
			Assert.Contains("Toast: Unclaimed count: " + Sdk.GetUnclaimedCount(), play.Log);
			Assert.Contains("Toast: Current Point: " + Sdk.GetPoint(), play.Log);
			Assert.Contains("Toast: Reward Feature: Enabled", play.Log);
			Assert.Contains("Toast: Version: " + Sdk.GetVersion(), play.Log);
			Assert.Contains("Toast: Signin Status: True", play.Log);
		}

		[Fact]
		public void NotificationSwitch_TogglesTheUiFlagEachClick()
		{
			using var play = new Play("Main");
			bool before = Sdk.IsUIEnabled();
			// A RewardUI click after the toggle reports the flag's new state.
			play.Do("click Canvas/NotificationSwitch", "click Canvas/RewardUI");
			Assert.Equal(!before, Sdk.IsUIEnabled());
			Assert.Contains("Toast: Reward UI: " + (before ? "Disabled" : "Enabled"), play.Log);
			play.Do("click Canvas/NotificationSwitch");
			Assert.Equal(before, Sdk.IsUIEnabled());
		}

		[Fact]
		public void Missions_EachButtonLogsItsCode_AndLabelsFollow()
		{
			using var play = new Play("Main").Do("click Canvas/MissionList");
			Assert.Equal("Missions", SceneManager.GetActiveScene().name);
			int count = Sdk.GetUnclaimedCount();
			play.Do("click Canvas/Modal", "click Canvas/Banner", "click Canvas/None", "click Canvas/Custom");
			// Each of the four mission buttons adds one unclaimed reward, but only three of them
			// toast.
			Assert.Equal(count + 4, Sdk.GetUnclaimedCount());
			Assert.Equal(3, play.Log.FindAll(x => x == "Toast: Mission achieved.").Count);
			play.Do("click Canvas/Back");
			Assert.Equal("Main", SceneManager.GetActiveScene().name);
			// Going back to Main refreshes its labels from the SDK.
			Assert.Equal("Unclaimed Count: " + (count + 4), play.Text("Canvas/UnclaimedCountText"));
			Assert.Equal("Session Status: Online", play.Text("Canvas/SessionStatusText"));
		}

		[Fact]
		public void CustomAchievement_ShowsTheNotification_ClaimAddsThePoints()
		{
			using var play = new Play("Main");
			// The notification only appears while the UI flag is on, so it is switched on if
			// needed.
			if (!Sdk.IsUIEnabled()) play.Do("click Canvas/NotificationSwitch");
			play.Do("click Canvas/MissionList", "click Canvas/Custom");
			Assert.True(play.Shown("CustomNotification/Canvas/Text"));
			Assert.Equal("Custom: 30 point", play.Text("CustomNotification/Canvas/Text"));
			int point = Sdk.GetPoint(), count = Sdk.GetUnclaimedCount();
			play.Do("click CustomNotification/Canvas/Claim");
			Assert.False(play.Shown("CustomNotification/Canvas/Text"));
			Assert.Equal(point + 30, Sdk.GetPoint());
			Assert.Equal(count - 1, Sdk.GetUnclaimedCount());
			// The claim also logs the new unclaimed count.
			Assert.Contains("# unclaimedCount: " + (count - 1), play.Log);
		}

		[Fact]
		public void CustomAchievement_WithUiDisabled_IsLoggedAndStillClaimable()
		{
			using var play = new Play("Main");
			if (Sdk.IsUIEnabled()) play.Do("click Canvas/NotificationSwitch");
			play.Do("click Canvas/MissionList", "click Canvas/Custom");
			Assert.Contains("# UI is disabled.", play.Log);
			Assert.False(play.Shown("CustomNotification/Canvas/Text"));
			int point = Sdk.GetPoint();
			// With no notification shown, the claim handler is called directly to show that the
			// reward can still be claimed.
			Object.FindObjectOfType<ClaimHandler>().OnClickClaim();
			Assert.Equal(point + 30, Sdk.GetPoint());
		}

		[Fact]
		public void Cancel_OnlyHidesTheNotification()
		{
			using var play = new Play("Main");
			if (!Sdk.IsUIEnabled()) play.Do("click Canvas/NotificationSwitch");
			play.Do("click Canvas/MissionList", "click Canvas/Custom");
			int point = Sdk.GetPoint(), count = Sdk.GetUnclaimedCount();
			// Claim is clicked after Cancel to show that the hidden notification no longer claims
			// anything.
			play.Do("click CustomNotification/Canvas/Cancel", "click CustomNotification/Canvas/Claim");
			Assert.False(play.Shown("CustomNotification/Canvas/Text"));
			Assert.Equal(point, Sdk.GetPoint());
			Assert.Equal(count, Sdk.GetUnclaimedCount());
		}
	}
}
