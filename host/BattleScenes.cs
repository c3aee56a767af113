// The battle scene and the player's prefabs.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Action;
using UnityGame.App.Action.Player;
using UnityGame.App.Action.Presenter;
using UnityGame.App.Network;
using UnityGame.Data;
using UnityGame.Touch;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Registers the "Battle" scene and the two player prefabs, then the stage ones through
		/// RegisterStage. The builders are passed as method groups, so none of them runs here.
		/// </summary>
		static void RegisterBattle()
		{
			UnityEngine.SceneManagement.SceneManager.RegisterScene("Battle", BattleScene);
			Resources.RegisterPrefab("Player", PlayerPrefab);
			Resources.RegisterPrefab("PlayerInfo", PlayerInfoPrefab);
			RegisterStage();
		}

		static void BattleScene()
		{
			Node("Main Camera").AddComponent<Camera>().tag = "MainCamera";
			var standby = Node("Standby");
			standby.tag = "Standby";
			standby.AddComponent<PhotonView>();
			standby.AddComponent<RPCReceiver>();
			// Standby shares its object with a PhotonView and an RPCReceiver. Its _DataStage comes
			// from Data<DataStage>, which loads "Data/DataStage".
			standby.AddComponent<Standby>().Set("_DataStage", Data<DataStage>());
			Node("Sound").AddComponent<PlayGameSound>();

			var canvas = Canvas();
			var time = Node("Time", canvas, typeof(RectTransform));
			var hurry = Node("Hurryup", time.transform, typeof(RectTransform));
			Label(hurry.transform, "Text", "Hurry up!");
			hurry.AddComponent<UnityEngine.Animator>().entryState = "Play";
			// The banner is built and hidden before GameTime, because GameTime is handed it in the
			// next step.
			hurry.SetActive(false);
			time.AddComponent<GameTime>().Set("_Standby", standby).Set("_TextTime", Label(time.transform, "Text")).Set("_Hurryup", hurry);
			var judge = Node("Judge");
			judge.tag = "Judge";
			// Judge is given the same Time object that GameTime sits on, so Time must exist first.
			judge.AddComponent<Judge>().Set("_GameTime", time);
			StageNode(time);

			var countdown = Node("Countdown", canvas, typeof(RectTransform));
			var countdownUI = Node("UI", countdown.transform, typeof(RectTransform));
			countdownUI.SetActive(false);
			// The sprites are ordered Go, 1, 2, 3, so "CountdownGo" is at index 0 and each number
			// sprite's index equals its number.
			countdown.AddComponent<Countdown>().Set("_UI", countdownUI)
				.Set("_Image", Node("Image", countdownUI.transform, typeof(RectTransform)).AddComponent<Image>())
				.Set("_Sprites", new[] { "Go", "1", "2", "3" }.Select(x => Sprite("Countdown" + x)).ToArray());
			var fader = Node("Hud", canvas, typeof(RectTransform));
			fader.AddComponent<CanvasGroup>();
			fader.AddComponent<GameStartFader>();
			// One HUD entry per listed item, named by the enum's ToString. For example,
			// ItemType.AttackUp gives a node "AttackUp" with an Ability presenter and its Text
			// label.
			foreach (var item in new[] { ItemType.ShellNumUp, ItemType.ShellLifeUp, ItemType.AttackUp })
			{
				var hud = Node(item.ToString(), fader.transform, typeof(RectTransform));
				// Ability is written in full because both the Presenter and the Player namespaces
				// are imported and each has an Ability.
				hud.AddComponent<UnityGame.App.Action.Presenter.Ability>().Set("_ItemType", item).Set("_Text", Label(hud.transform, "Text"));
			}
			var map = Node("MiniMap", canvas, typeof(RectTransform));
			// Both buttons get no listener; only their labels, "Map" and "Close", are set before
			// MiniMap is handed them.
			map.AddComponent<MiniMap>().Set("_BtnMap", Button(map.transform, "ButtonMap", null, "Map")).Set("_BtnClose", Button(map.transform, "ButtonClose", null, "Close"));

			var result = Node("Result", canvas, typeof(RectTransform));
			var resultUI = Node("UI", result.transform, typeof(RectTransform));
			resultUI.SetActive(false);
			// The helper makes a Label under the hidden result UI, hides the label too, and
			// returns its GameObject for Result's _Win and _Lose fields.
			GameObject Panel(string name, string text)
			{
				var panel = Label(resultUI.transform, name, text).gameObject;
				panel.SetActive(false);
				return panel;
			}
			result.AddComponent<Result>().Set("_UI", resultUI).Set("_BtnExit", Button(resultUI.transform, "ButtonExit", null, "Next"))
				.Set("_Win", Panel("Win", "You win!")).Set("_Lose", Panel("Lose", "You lose..."));
		}

		/// <summary>
		/// The prefab is the non-tutorial player with no parent.
		/// </summary>
		static GameObject PlayerPrefab() => Player(null, false);

		/// <summary>The player; the tutorial's has no countdown to play by and no vitality bar, and shoots as the tutorial allows.</summary>
		internal static GameObject Player(Transform parent, bool tutorial)
		{
			var root = Node("Player", parent);
			root.AddComponent<PhotonView>();
			root.AddComponent<RPCReceiver>();
			// Because the body is kinematic, physics never moves the 0.6 x 1 x 0.6 box; the body
			// still takes part in collisions and triggers.
			root.AddComponent<Rigidbody>().isKinematic = true;
			root.AddComponent<BoxCollider>().size = new Vector3(0.6f, 1, 0.6f);
			// Provider gets the avatar data, a new "Avatar" child transform and a _Scaling of 0.5.
			root.AddComponent<Provider>().Set("_DataAvatar", Data<DataAvatar>()).Set("_Avatar", Node("Avatar", root.transform).transform).Set("_Scaling", 0.5f);
			root.AddComponent<UnityGame.App.Action.Player.Ability>().Set("_DataAbility", Data<DataAbility>());
			root.AddComponent<TouchInput>();
			if (!tutorial) root.AddComponent<PlayState>();
			root.AddComponent<Life>();
			root.AddComponent<Mover>();
			// Animator here is the Player namespace's component, not UnityEngine.Animator.
			root.AddComponent<UnityGame.App.Action.Player.Animator>();
			// Star, Skull and the four Glide nodes are made with no parent, so they sit at the
			// scene root rather than under the player. The glide list is ordered Up, Down, Right,
			// Left.
			root.AddComponent<Effector>().Set("_EffectStar", Node("Star")).Set("_EffectSkull", Node("Skull"))
				.Set("_EffectGlide", new[] { "Up", "Down", "Right", "Left" }.Select(x => Node("Glide" + x)).ToList());
			if (tutorial) root.AddComponent<ShooterTutorial>().Set("_DataAbility", Data<DataAbility>());
			else root.AddComponent<Shooter>();
			root.AddComponent<Warper>();
			// "PlayerInfo" is registered in RegisterBattle. This Load runs only when a player is
			// built, not while prefabs are being registered.
			if (!tutorial) root.AddComponent<Vitality>().Set("_PlayerInfo", Resources.Load<GameObject>("PlayerInfo"));
			return root;
		}

		static GameObject PlayerInfoPrefab()
		{
			// The info bar is its own Canvas root. Frame and its Gauge child are given to
			// PlayerInfo as transforms, and the Name label sits under Info.
			var root = Canvas("PlayerInfo").gameObject;
			var info = Node("Info", root.transform, typeof(RectTransform));
			info.AddComponent<UnityEngine.Animator>();
			var frame = Node("Frame", info.transform, typeof(RectTransform));
			info.AddComponent<PlayerInfo>().Set("_Frame", frame.transform).Set("_Gauge", Node("Gauge", frame.transform, typeof(RectTransform)).transform);
			Label(info.transform, "Name");
			return root;
		}
	}
}
