// The tutorial scene and its player, the avatar preview, and what the Inspector shows of the development tools.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UniEx;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App;
using UnityGame.App.Action.Object;
using UnityGame.Data;
using UnityGame.Develop;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The path on the first stage (Config.StageId 0, as the boot and Top leave it), along its top row:
		/// up to 1, right to 2, the block at 3,7 in the way, right to 3, the block at 5,7 in the way, right to 4.
		/// </summary>
		static readonly Vector3 TutorialStart = new Vector3(1.5f, 0, 6.5f);
		static readonly Vector2Int[] TutorialPoints = { new Vector2Int(1, 7), new Vector2Int(2, 7), new Vector2Int(4, 7), new Vector2Int(6, 7) };
		static readonly Vector2Int[] TutorialBlocks1 = { new Vector2Int(3, 7) }, TutorialBlocks2 = { new Vector2Int(5, 7) };

		static void RegisterTutorial()
		{
			SceneManager.RegisterScene("Tutorial", TutorialScene);
			SceneManager.RegisterScene("AvatarTest", AvatarTestScene);
		}

		static void TutorialScene()
		{
			Node("Main Camera").AddComponent<Camera>().tag = "MainCamera";
			var canvas = Canvas();
			var cursor = Node("Cursor", canvas, typeof(RectTransform), typeof(Image));
			cursor.GetComponent<Image>().sprite = Sprite("Cursor");
			cursor.SetActive(false);
			var tutorial = Node("Tutorial").AddComponent<UnityGame.App.Scene.Tutorial>()
				.Set("_AnimatorCursor", cursor.AddComponent<UnityEngine.Animator>())
				.Set("_MessageWindow", new[] { MessageWindow(canvas, "MessageWindow0"), MessageWindow(canvas, "MessageWindow1") });
			Player(tutorial.transform, true).transform.localPosition = TutorialStart;
			for (int i = 0; i < TutorialPoints.Length; i++)
			{
				var point = Node((i + 1).ToString(), tutorial.transform);
				point.transform.localPosition = new Vector3(TutorialPoints[i].x + 0.5f, 0, TutorialPoints[i].y + 0.5f);
				var box = point.AddComponent<BoxCollider>();
				box.size = new Vector3(0.5f, 1, 0.5f);
				box.isTrigger = true;
			}
			var stage = StageNode(null);
			InspectorPanel(stage.AddComponent<BlockInfo>());
			// The stage makes its blocks on Awake; the groups are the blocks on their cells, as the scene would hold them.
			Action<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> link = null;
			link = (_, _) =>
			{
				SceneManager.sceneLoaded -= link;
				var blocks = stage.GetComponent<Stage>();
				GameObject[] At(Vector2Int[] cells) => cells.Select(x => blocks.GetBlock(x.x, x.y).gameObject).ToArray();
				tutorial.Set("_Blocks1", At(TutorialBlocks1)).Set("_Blocks2", At(TutorialBlocks2));
			};
			SceneManager.sceneLoaded += link;
		}

		/// <summary>A window, shown but clear until the tutorial fades it in; its text revealed by a TypefaceAnimator.</summary>
		static GameObject MessageWindow(Transform canvas, string name)
		{
			var window = Node(name, canvas, typeof(RectTransform));
			window.AddComponent<CanvasGroup>().alpha = 0;
			Label(window.transform, "Text").gameObject.AddComponent<TypefaceAnimator>();
			return window;
		}

		/// <summary>The preview: the avatar in the canvas, and an actor facing each way with its muzzle-flash effect.</summary>
		static void AvatarTestScene()
		{
			Node("Main Camera").AddComponent<Camera>().tag = "MainCamera";
			var test = Node("AvatarTest").AddComponent<AvatarTest>().Set("_DataAvatar", Data<DataAvatar>())
				.Set("_AvatarCanvas", Node("Avatar", Canvas(), typeof(RectTransform)).transform)
				.Set("_BodyNo", 1).Set("_WeaponNo", 1).Set("_OptionNo", 1).Set("_IsShowMuzzleFlash", true);
			var dirs = new[] { Vector3.forward, Vector3.back, Vector3.right, Vector3.left };
			for (int i = 0; i < dirs.Length; i++)
			{
				var actor = Node("Actor" + i, test.transform);
				actor.transform.localPosition = new Vector3(3 * i, 0, 0);
				actor.AddComponent<Provider>();
				actor.AddComponent<AvatarTestActor>().Set("_DataAvatar", Data<DataAvatar>()).Set("_Dir", dirs[i]).Set("_DirIndex", i);
				actor.AddComponent<UnityGame.App.Action.Player.Animator>();
				Node("Effect", actor.transform);
			}
			InspectorPanel(test, "_BodyNo", "_WeaponNo", "_OptionNo", "_IsShowMuzzleFlash");
		}

		/// <summary>
		/// The Inspector of a development tool, under the canvas "Inspector": a field for each named serialized field
		/// (OnValidate heard on load and on each edit, as in the editor), and a button for each [Button] on its fields.
		/// </summary>
		static void InspectorPanel(Component target, params string[] fields)
		{
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			var type = target.GetType();
			var panel = Node(type.Name, Canvas("Inspector"), typeof(RectTransform)).transform;
			var validate = type.GetMethod("OnValidate", all);
			validate?.Invoke(target, null);
			foreach (var name in fields)
			{
				var field = type.GetField(name, all);
				var input = Node(name, panel, typeof(RectTransform)).AddComponent<InputField>();
				input.text = Convert.ToString(field.GetValue(target), CultureInfo.InvariantCulture);
				input.onEndEdit.AddListener(x =>
				{
					try { field.SetValue(target, Convert.ChangeType(x, field.FieldType, CultureInfo.InvariantCulture)); }
					catch (FormatException) { Console.WriteLine($"{name}: not a {field.FieldType.Name}"); return; }
					validate?.Invoke(target, null);
				});
			}
			foreach (var field in type.GetFields(all))
				foreach (var button in field.GetCustomAttributes<ButtonAttribute>())
					Button(panel, button.Function, () => type.GetMethod(button.Function, all).Invoke(target, button.Parameters), button.Name);
		}
	}
}
