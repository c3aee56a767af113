// The game's scenes and prefabs: the boot, the managers, the title and its popups, the avatar parts.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Manager;
using UnityGame.App.Presenter;
using UnityGame.Core;
using UnityGame.Data;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Registers Boot, Top, the managers and the name popup, then calls each area's Register
		/// method.
		/// </summary>
		static void RegisterGame()
		{
			// Boot's builder is a lambda, so Resources.Load("Managers") runs when the scene is
			// built, not here, even though "Managers" is registered two lines later.
			UnityEngine.SceneManagement.SceneManager.RegisterScene("Boot", () => Node("Boot").AddComponent<Boot>().Set("_Managers", Resources.Load<GameObject>("Managers")));
			UnityEngine.SceneManagement.SceneManager.RegisterScene("Top", TopScene);
			Resources.RegisterPrefab("Managers", Managers);
			Resources.RegisterPrefab("UI/SettingName", SettingNamePopup);
			RegisterParts();
			RegisterLobby();
			RegisterBattle();
			RegisterSettings();
			RegisterItems();
			RegisterResult();
			RegisterTutorial();
		}

		/// <summary>
		/// These are partial hooks. Each call does nothing unless a part of Scenes gives it a body,
		/// as SettingScenes does for RegisterSettings and TopSettings.
		/// </summary>
		static partial void RegisterSettings();
		static partial void RegisterItems();
		static partial void TopSettings(Transform canvas);
		static partial void TopItems(Transform canvas);

		/// <summary>
		/// The path is "Data/" plus the type name: Data&lt;DataStage&gt;() loads "Data/DataStage".
		/// </summary>
		static T Data<T>() where T : ScriptableObject => Resources.Load<T>("Data/" + typeof(T).Name);

		/// <summary>
		/// The Sprite has only its name set; Sprite("Logo_en") gives a sprite named "Logo_en".
		/// </summary>
		static Sprite Sprite(string name) => new Sprite { name = name };

		static GameObject Managers()
		{
			var root = Node("Managers");
			Node("SaveManager", root.transform).AddComponent<SaveManager>();
			var sound = Node("SoundManager", root.transform).AddComponent<SoundManager>();
			// Bgm and Se share names such as Win and Lose (AwardsScene uses both enums' Win and
			// Lose). Distinct therefore keeps one AudioClip per name, with the Bgm names first.
			sound.Set("_Bgm", Node("Bgm", sound.transform).AddComponent<AudioSource>())
				.Set("_Se", Node("Se", sound.transform).AddComponent<AudioSource>())
				.Set("_Clips", System.Enum.GetNames(typeof(SoundManager.Bgm)).Concat(System.Enum.GetNames(typeof(SoundManager.Se)))
					.Distinct().Select(x => new AudioClip { name = x }).ToList());
			Node("SceneManager", root.transform).AddComponent<UnityGame.App.Manager.SceneManager>();
			var ui = Canvas("UI", root.transform);
			// UIManager sits on its own "UI" canvas and is handed that canvas transform as _Root.
			ui.gameObject.AddComponent<UIManager>().Set("_Root", ui);
			var fade = Canvas("Fade", root.transform);
			var white = Node("White", fade, typeof(RectTransform), typeof(Image)).AddComponent<CanvasGroup>();
			// The "White" node carries both an Image and a CanvasGroup. FadeManager gets the
			// CanvasGroup as _Group.
			fade.gameObject.AddComponent<FadeManager>().Set("_Group", white);
			var store = Node("Purchase", root.transform);
			store.tag = "Purchase";
			store.AddComponent<Purchase>();
			return root;
		}

		/// <summary>A popup: the UIBase on the root, what it shows under "UI", closed at first.</summary>
		static Transform Popup<T>(out T popup) where T : UnityGame.Core.UI.UIBase
		{
			// Popup<SettingName> gives a parentless root named "SettingName" with an inactive "UI"
			// child. Callers fill the returned UI transform and return popup.gameObject as the
			// prefab.
			var root = Node(typeof(T).Name, null, typeof(RectTransform));
			var ui = Node("UI", root.transform, typeof(RectTransform));
			ui.SetActive(false);
			// The component must exist before Set can write _UI. Keeping T lets callers chain more
			// Sets on their own popup type.
			popup = root.AddComponent<T>().Set("_UI", ui);
			return ui.transform;
		}

		static GameObject SettingNamePopup()
		{
			var ui = Popup<SettingName>(out var popup);
			Label(ui, "Title", "Your name");
			Node("Input", ui, typeof(RectTransform)).AddComponent<InputField>();
			Button(ui, "ButtonDecide", null, "OK");
			return popup.gameObject;
		}

		static void TopScene()
		{
			var canvas = Canvas();
			var avatar = Node("Avatar", canvas, typeof(RectTransform)).transform;
			// The four buttons get empty labels, and each label gets a TextSetter with a Top_ key
			// instead. Battle gets no listener and goes to Top as _BtnBattle; the other three
			// change scene through the app's SceneManager.Instance.
			var battle = Button(canvas, "ButtonBattle", null, "");
			battle.GetComponentInChildren<Text>().gameObject.AddComponent<TextSetter>().Set("_VariableName", "Top_Battle");
			// The app's SceneManager is written in full so it is not confused with
			// UnityEngine.SceneManagement.SceneManager, which these files also call.
			var setting = Button(canvas, "ButtonSetting", () => UnityGame.App.Manager.SceneManager.Instance.Change("Setting"), "");
			setting.GetComponentInChildren<Text>().gameObject.AddComponent<TextSetter>().Set("_VariableName", "Top_Setting");
			var local = Button(canvas, "ButtonLocal", () => UnityGame.App.Manager.SceneManager.Instance.Change("Local"), "");
			local.GetComponentInChildren<Text>().gameObject.AddComponent<TextSetter>().Set("_VariableName", "Top_Local");
			var ranking = Button(canvas, "ButtonRanking", () => UnityGame.App.Manager.SceneManager.Instance.Change("Ranking"), "");
			ranking.GetComponentInChildren<Text>().gameObject.AddComponent<TextSetter>().Set("_VariableName", "Top_Ranking");
			Label(Node("Coin", canvas, typeof(RectTransform)).AddComponent<Coin>().transform, "Text");
			// ImageSetter gets four sprites, one for each suffix: ja, en, cn, tw.
			Node("Logo", canvas, typeof(RectTransform), typeof(Image)).AddComponent<ImageSetter>()
				.Set("_Sprite_ja", Sprite("Logo_ja")).Set("_Sprite_en", Sprite("Logo_en")).Set("_Sprite_cn", Sprite("Logo_cn")).Set("_Sprite_tw", Sprite("Logo_tw"));
			TopSettings(canvas);
			TopItems(canvas);
			// Top is built last, after the Battle button and the avatar transform it is handed.
			Node("Top").AddComponent<UnityGame.App.Scene.Top>()
				.Set("_DataAvatar", Data<DataAvatar>()).Set("_DataLobby", Data<DataLobby>()).Set("_BtnBattle", battle).Set("_Avatar", avatar);
		}

		/// <summary>A placeholder PrefabAvatar for every avatar part, stamp and stage in the data.</summary>
		static void RegisterParts()
		{
			var type = typeof(PrefabAvatar);
			// The data's parts plus one extra Option part with No 0, so "Option/0" is always
			// registered.
			foreach (var part in Data<DataAvatar>().AvatarData.Append(new AvatarAsset { AvatarParts = AvatarParts.Option, No = 0 }))
			{
				// For example, Option part 2 registers "Option/2", and its builder names the node
				// "Option_2".
				var name = $"{part.AvatarParts}/{part.No}";
				// Both part and name are declared fresh on each pass, so each builder the lambda
				// closes over keeps its own part.
				Resources.RegisterPrefab(name, () =>
				{
					var prefab = Node(name.Replace('/', '_')).AddComponent<PrefabAvatar>()
						.Set("_Type", (PrefabAvatar.Type)part.AvatarParts).Set("_Default", Sprite(name))
						.Set("_Effect", new List<GameObject> { Node("Effect"), Node("BattleEffect") });
					// CharacterData is a nested class built by Value. Its five sprites are named
					// from the part, for example "Option/2/HandR".
					prefab.Set("_CharacterData", Value(type, "CharacterData", "HandR", Sprite(name + "/HandR"), "HandL", Sprite(name + "/HandL"),
						"Foward", Sprite(name + "/Foward"), "Back", Sprite(name + "/Back"), "Side", Sprite(name + "/Side")));
					// OptionData is a non-public nested type of PrefabAvatar, so the
					// List<OptionData> is made by reflection and filled through IList.
					var options = System.Activator.CreateInstance(typeof(List<>).MakeGenericType(type.GetNestedType("OptionData", System.Reflection.BindingFlags.NonPublic)));
					// Part No 0 gets no options and No 2 gets two. Any other positive No gets one.
					// So "Option/2" gets "Option/2/0" and "Option/2/1".
					if (part.No > 0)
						for (int i = 0; i < (part.No == 2 ? 2 : 1); i++)
							((System.Collections.IList)options).Add(Value(type, "OptionData", "Default", Sprite($"{name}/{i}"),
								"Foward", Sprite($"{name}/{i}/Foward"), "Back", Sprite($"{name}/{i}/Back"), "Side", Sprite($"{name}/{i}/Side")));
					return prefab.Set("_OptionData", options).gameObject;
				});
			}
			// Stamps and stages reuse PrefabAvatar with only a type and a default sprite; stamp No
			// 3 registers "Stamp/3".
			foreach (var stamp in Data<DataStamp>().StampData)
				Resources.RegisterPrefab($"Stamp/{stamp.No}", () => Node("Stamp").AddComponent<PrefabAvatar>().Set("_Type", PrefabAvatar.Type.Stamp).Set("_Default", Sprite($"Stamp/{stamp.No}")).gameObject);
			foreach (var stage in Data<DataStage>().StageData)
				Resources.RegisterPrefab($"Stage/{stage.No}", () => Node("Stage").AddComponent<PrefabAvatar>().Set("_Type", PrefabAvatar.Type.Stage).Set("_Default", Sprite($"Stage/{stage.No}")).gameObject);
		}
	}
}
