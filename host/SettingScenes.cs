// The settings scene with its Setting and BattleLog tabs, the message popup, and what of news, ads and review sits on the title.
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Presenter;
using UnityGame.Data;

namespace Host
{
	public static partial class Scenes
	{
		static partial void RegisterSettings()
		{
			// This is the body for the RegisterSettings hook declared in GameScenes.
			UnityEngine.SceneManagement.SceneManager.RegisterScene("Setting", SettingScene);
			Resources.RegisterPrefab("UI/Setting", SettingPopup);
			Resources.RegisterPrefab("UI/BattleLog", BattleLogPopup);
			Resources.RegisterPrefab("UI/MessagePopup", MessagePopupPrefab);
		}

		/// <summary>News and the interstitial count on the title.</summary>
		static partial void TopSettings(Transform canvas)
		{
			// Both nodes are made without a parent, so they sit at the scene root and not under
			// the title canvas.
			Node("Announcement").AddComponent<Announcement>();
			Node("AdInterstitial").AddComponent<AdInterstitial>().Set("_DataSystem", Data<DataSystem>());
		}

		/// <summary>A label whose text the table gives.</summary>
		static Text Caption(Transform parent, string name, string key)
		{
			var label = Label(parent, name);
			label.gameObject.AddComponent<TextSetter>().Set("_VariableName", key);
			return label;
		}

		static Button TextButton(Transform parent, string name, string key)
		{
			var button = Button(parent, name, null, "");
			// The true argument also finds the label while it is inactive, as it is inside a
			// closed popup.
			button.GetComponentInChildren<Text>(true).gameObject.AddComponent<TextSetter>().Set("_VariableName", key);
			return button;
		}

		static void SettingScene()
		{
			var canvas = Canvas();
			var tabs = Node("Tabs", canvas, typeof(RectTransform)).transform;
			var tabSetting = TextButton(Node("TabSetting", tabs, typeof(RectTransform)).transform, "Button", "Setting_Tab");
			var tabLog = TextButton(Node("TabBattleLog", tabs, typeof(RectTransform)).transform, "Button", "BattleLog_Tab");
			var back = Button(canvas, "ButtonBack", () => UnityGame.App.Manager.SceneManager.Instance.Change("Top"), "");
			back.GetComponentInChildren<Text>().gameObject.AddComponent<TextSetter>()
				.Set("_CommonText", System.Enum.Parse(typeof(TextSetter).GetNestedType("CommonText", System.Reflection.BindingFlags.NonPublic), "CmnBack"));
			// The tab buttons go to Setting in order: Setting first, BattleLog second.
			Node("Setting").AddComponent<UnityGame.App.Scene.Setting>().Set("_Btn", new[] { tabSetting, tabLog });
		}

		static GameObject SettingPopup()
		{
			var ui = Popup<Setting>(out var popup);
			var name = Row(ui, "Name");
			Label(name.transform, "TextName");
			TextButton(name.transform, "Button", "Setting_Change");
			Toggle(ui, "ShowName", "Display", "Setting_ShowName");
			Toggle(ui, "Se", "Se", "Setting_Se");
			Toggle(ui, "Bgm", "Bgm", "Setting_Bgm");
			TextButton(Row(ui, "Tutorial").transform, "Button", "Setting_Tutorial");
			return popup.gameObject;
		}

		static SettingContent Row(Transform parent, string name, string content = null) =>
			Node(name, parent, typeof(RectTransform)).AddComponent<SettingContent>()
				.Set("_Content", System.Enum.Parse(typeof(SettingContent).GetNestedType("Content", System.Reflection.BindingFlags.NonPublic), content ?? name));

		/// <summary>An on/off row: its caption and the ButtonToggle.</summary>
		static void Toggle(Transform parent, string name, string content, string key)
		{
			var row = Row(parent, name, content).transform;
			Caption(row, "Caption", key);
			// ButtonToggle goes on a Button with an empty label and gets the on and off sprites.
			Button(row, "Toggle", null, "").gameObject.AddComponent<ButtonToggle>()
				.Set("_SpriteOn", Sprite("ToggleOn")).Set("_SpriteOff", Sprite("ToggleOff"));
		}

		static GameObject BattleLogPopup()
		{
			var ui = Popup<BattleLog>(out var popup);
			// Each entry sets a caption key and a field. "Rank1" gives the key "BattleLog_Rank1"
			// and the label field "_TextRank1". Set throws MissingFieldException if BattleLog
			// lacks that field.
			foreach (var row in new[] { "Score", "Rank", "Rank1", "Rank2", "Rank3", "Rank4", "Kill", "Count" })
			{
				var node = Node(row, ui, typeof(RectTransform)).transform;
				Caption(node, "Caption", "BattleLog_" + row);
				popup.Set("_Text" + row, Label(node, "Text"));
			}
			return popup.gameObject;
		}

		static GameObject MessagePopupPrefab()
		{
			var ui = Popup<MessagePopup>(out var popup);
			popup.Set("_Text", Label(ui, "Text"))
				.Set("_BtnLeft", Button(ui, "ButtonLeft", null, ""))
				.Set("_BtnRight", Button(ui, "ButtonRight", null, ""))
				.Set("_BtnCenter", Button(ui, "ButtonCenter", null, ""));
			return popup.gameObject;
		}
	}
}
