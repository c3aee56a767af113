// The reward sample's scenes: Main (the control board) and Missions.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Builds Main as a Main component and a canvas of buttons, each calling one EventHandler
		/// method. It adds three status labels and a separate notification canvas.
		/// </summary>
		static void MainScene()
		{
			Node("Main").AddComponent<Main>();
			var canvas = Canvas();
			var handler = Node("EventHandler", canvas).AddComponent<EventHandler>();
			// No label text is given, so each button shows its own name, such as "Portal".
			Button(canvas, "Portal", handler.OnClickPortal);
			Button(canvas, "MissionList", handler.OnClickMissionList);
			Button(canvas, "SessionStatus", handler.OnClickSessionStatus);
			Button(canvas, "UnclaimedCount", handler.OnClickUnclaimedCount);
			Button(canvas, "CurrentPoint", handler.OnClickCurrentPoint);
			Button(canvas, "SigninStatus", handler.OnClickSigninStatus);
			Button(canvas, "RewardFeature", handler.OnClickRewardFeature);
			Button(canvas, "RewardUI", handler.OnClickRewardUI);
			Button(canvas, "NotificationSwitch", handler.OnClickNotificationSwitch);
			Button(canvas, "SDKVersion", handler.OnClickSDKVersion);
			Button(canvas, "Signin", handler.OnClickSignin);
			var status = Label(canvas, "SessionStatusText");
			// Each status component gets the very Label it sits on as its text field.
			status.gameObject.AddComponent<SessionStatusText>().sessionStatusText = status;
			var unclaimed = Label(canvas, "UnclaimedCountText");
			unclaimed.gameObject.AddComponent<UnclaimedCountText>().unclaimedCountText = unclaimed;
			var mission = Label(canvas, "CustomMissionText");
			mission.gameObject.AddComponent<CustomMissionText>().customMissionText = mission;

			var holder = Node("CustomNotification");
			var notificationCanvas = Canvas("Canvas", holder.transform);
			var notification = holder.AddComponent<CustomNotification>();
			// Canvas returns a transform, so the Canvas component is looked up for the
			// notification.
			notification.customNotificationCanvas = notificationCanvas.GetComponent<Canvas>();
			notification.customMissionText = Label(notificationCanvas, "Text");
			holder.AddComponent<MissionList>();
			// MissionList and ClaimHandler share the holder. The Claim and Cancel buttons on its
			// canvas call the handler's methods.
			var claim = holder.AddComponent<ClaimHandler>();
			claim.gameObject = holder;
			Button(notificationCanvas, "Claim", claim.OnClickClaim);
			Button(notificationCanvas, "Cancel", claim.OnClickCancel);
		}

		static void MissionsScene()
		{
			var canvas = Canvas();
			var handler = Node("MissionEventHandler", canvas).AddComponent<MissionEventHandler>();
			Button(canvas, "Modal", handler.OnClickModal);
			Button(canvas, "Banner", handler.OnClickBanner);
			Button(canvas, "Custom", handler.OnClickCustom);
			Button(canvas, "None", handler.OnClickNone);
			// Back is wired to a second EventHandler created on the same canvas.
			Button(canvas, "Back", Node("EventHandler", canvas).AddComponent<EventHandler>().OnClickBackButton);
		}
	}
}
