// The local-battle menus, the lobby, and the lobby player's prefabs.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Network;
using UnityGame.App.Presenter;
using UnityGame.Data;

namespace Host
{
	public static partial class Scenes
	{
		static void RegisterLobby()
		{
			// Local's builder makes only an empty canvas and the Local scene component.
			UnityEngine.SceneManagement.SceneManager.RegisterScene("Local", () => { Canvas(); Node("Local").AddComponent<UnityGame.App.Scene.Local>(); });
			UnityEngine.SceneManagement.SceneManager.RegisterScene("Lobby", LobbyScene);
			Resources.RegisterPrefab("UI/LocalMenu", LocalMenuPopup);
			Resources.RegisterPrefab("UI/LocalStage", LocalStagePopup);
			// Both password popups use one layout. They differ only in the UIBase type on the
			// root, which also names the root.
			Resources.RegisterPrefab("UI/LocalPassword", () => PasswordPopup<LocalPassword>());
			Resources.RegisterPrefab("UI/LocalPasswordMember", () => PasswordPopup<LocalPasswordMember>());
			Resources.RegisterPrefab("LobbyPlayer", LobbyPlayerPrefab);
			Resources.RegisterPrefab("LobbyPlayerUI", LobbyPlayerUI);
		}

		static GameObject LocalMenuPopup()
		{
			var ui = Popup<LocalMenu>(out var popup);
			// The three buttons get no listeners; LocalMenu only receives them as fields.
			popup.Set("_BtnBack", Button(ui, "ButtonBack", null, "Back"))
				.Set("_BtnLeader", Button(ui, "ButtonLeader", null, "Make a room"))
				.Set("_BtnMember", Button(ui, "ButtonMember", null, "Join a room"));
			return popup.gameObject;
		}

		static GameObject LocalStagePopup()
		{
			var ui = Popup<LocalStage>(out var popup);
			popup.Set("_BtnBack", Button(ui, "ButtonBack", null, "Back"));
			StageList(popup.gameObject, ui);
			return popup.gameObject;
		}

		static GameObject PasswordPopup<T>() where T : UnityGame.Core.UI.UIBase
		{
			var ui = Popup<T>(out var popup);
			Label(ui, "Title", "Password");
			popup.Set("_BtnBack", Button(ui, "ButtonBack", null, "Back"))
				.Set("_InputField", Node("Input", ui, typeof(RectTransform)).AddComponent<InputField>());
			Button(ui, "ButtonDecide", null, "OK");
			return popup.gameObject;
		}

		static void LobbyScene()
		{
			Node("Main Camera").AddComponent<Camera>().tag = "MainCamera";
			var canvas = Canvas();
			canvas.tag = "Canvas/Root";
			// The controller gets the Back button on the canvas and the stage data.
			var controller = Node("Controller").AddComponent<LobbyController>()
				.Set("_BtnBack", Button(canvas, "ButtonBack", null, "Back")).Set("_DataStage", Data<DataStage>());
			var lobby = Data<DataLobby>();
			// The first seat is never empty in a room: its player is the room's master.
			for (int i = 2; i <= UnityGame.App.Define.PlayerMax; i++)
			{
				// Seats are numbered from 2 to PlayerMax; a PlayerMax of 4 gives Seat2, Seat3 and
				// Seat4, each with _PlayerId equal to its number.
				var seat = Node("Seat" + i).AddComponent<Loading>();
				var bg = Node("Spinner", seat.transform).transform;
				// The spinner starts hidden and is passed to Loading as _Bg.
				bg.gameObject.SetActive(false);
				seat.Set("_DataLobby", lobby).Set("_Bg", bg).Set("_PlayerId", i);
			}
			var stamps = Node("Stamps", canvas, typeof(RectTransform));
			stamps.tag = "Lobby/Root";
			StampList(stamps.transform, false).Set("_IsAll", false);
			// Lobby is handed the controller's GameObject, not the LobbyController component.
			Node("Lobby").AddComponent<UnityGame.App.Scene.Lobby>().Set("_Controller", controller.gameObject);
		}


		static GameObject LobbyPlayerPrefab()
		{
			// The lobby player is networked the same way as the battle player, through a
			// PhotonView and an RPCReceiver. "Appear" carries UnityEngine's Animator.
			var root = Node("LobbyPlayer");
			root.AddComponent<PhotonView>();
			root.AddComponent<UnityGame.App.Action.RPCReceiver>();
			var avatar = Node("Avatar", root.transform).transform;
			Node("Appear", root.transform).AddComponent<Animator>();
			root.AddComponent<UnityGame.App.Network.LobbyPlayer>()
				.Set("_DataLobby", Data<DataLobby>()).Set("_DataAvatar", Data<DataAvatar>()).Set("_DataStamp", Data<DataStamp>())
				.Set("_PrefabUI", Resources.Load<GameObject>("LobbyPlayerUI")).Set("_Avatar", avatar);
			return root;
		}

		static GameObject LobbyPlayerUI()
		{
			var root = Node("LobbyPlayerUI", null, typeof(RectTransform));
			var stamp = Node("Stamp", root.transform, typeof(RectTransform));
			// The stamp node starts hidden, and its Image child is handed to the presenter as
			// _ImageStamp.
			stamp.SetActive(false);
			root.AddComponent<UnityGame.App.Presenter.LobbyPlayer>()
				.Set("_DataLobby", Data<DataLobby>())
				.Set("_ImageBg", Node("Bg", root.transform, typeof(RectTransform)).AddComponent<Image>())
				.Set("_SpriteBg", Enumerable.Range(1, UnityGame.App.Define.PlayerMax).Select(x => Sprite("NameBg" + x)).ToArray())
				.Set("_StampRoot", stamp)
				.Set("_ImageStamp", Node("Image", stamp.transform, typeof(RectTransform)).AddComponent<Image>());
			Label(root.transform, "Name");
			return root;
		}
	}
}
