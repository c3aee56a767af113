// The typed commands: click, type, tap, press, release, drag, wait, show, photon, quit.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
	public sealed class Shell
	{
		/// <summary>Seconds of frames run after each command.</summary>
		public const float CommandTime = 0.2f;

		/// <summary>Starts at a scene; past the boot, the managers it would have made are made first.</summary>
		public void Start(string scene)
		{
			if (scene != "Boot") Object.Instantiate(Resources.Load<GameObject>("Managers"));
			SceneManager.LoadScene(scene);
			EngineLoop.Step();
			EngineLoop.Run(CommandTime);
		}

		/// <summary>Runs one command line; false once the user quits.</summary>
		public bool Execute(string line)
		{
			var args = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (args.Length == 0) return true;
			switch (args[0])
			{
				case "quit": return false;
				case "click": if (args.Length > 1 && Find<Button>(args[1]) is Button b && !b.Click()) Console.WriteLine(args[1] + " is not interactable"); break;
				case "type": if (args.Length > 1 && Find<InputField>(args[1]) is InputField f && !f.Type(args.Length > 2 ? args[2] : "")) Console.WriteLine(args[1] + " is not interactable"); break;
				case "tap": Input.SetMouseButton(true); EngineLoop.Run(0.05f); Input.SetMouseButton(false); break;
				case "press": Input.SetMouseButton(true); break;
				case "release": Input.SetMouseButton(false); break;
				case "drag": Drag(args); break;
				case "wait": EngineLoop.Run(args.Length > 1 && float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var s) ? s : 1); break;
				case "show": Show(); break;
				case "photon": Photon(args); break;
				default: Console.WriteLine("commands: click <path>, type <path> <text>, tap, press, release, drag <dx> <dy>, wait <seconds>, show, photon join|leave <name>, quit"); break;
			}
			EngineLoop.Run(CommandTime);
			return true;
		}

		/// <summary>The component at a path from a root, or at the end of a longer path.</summary>
		public static T Find<T>(string path) where T : Component
		{
			var c = GameObject.Find(path)?.GetComponent<T>()
				?? Object.FindObjectsOfType<T>().FirstOrDefault(x => ("/" + Path(x.transform)).EndsWith("/" + path));
			if (c == null) Console.WriteLine($"no active {typeof(T).Name} at {path}");
			return c;
		}

		static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;

		/// <summary>Remote players join or leave the current room.</summary>
		static void Photon(string[] args)
		{
			var join = args.Length == 3 && args[1] == "join";
			if (args.Length < 3 || !join && args[1] != "leave") Console.WriteLine("photon join|leave <name>");
			else if (join ? PhotonHost.AddRemotePlayer(args[2]) == null : !PhotonHost.RemoveRemotePlayer(args[2])) Console.WriteLine("no room, or no such player");
		}

		static void Drag(string[] args)
		{
			var rest = args.Skip(1).SelectMany(x => x.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();
			if (rest.Length < 2 || !float.TryParse(rest[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var dx)
				|| !float.TryParse(rest[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var dy)) { Console.WriteLine("drag <dx> <dy>"); return; }
			var start = Input.mousePosition;
			Input.SetMouseButton(true);
			EngineLoop.Step();
			for (int i = 1; i <= 10; i++)
			{
				Input.mousePosition = start + new Vector3(dx, dy) * (i / 10f);
				EngineLoop.Step();
			}
			Input.SetMouseButton(false);
			Input.mousePosition = start;
		}

		/// <summary>The loaded scenes and every shown text, button and input field, by path.</summary>
		public static void Show()
		{
			Console.WriteLine("scene " + string.Join(", ", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name)));
			foreach (var root in SceneManager.GetActiveScene().GetRootGameObjects()) Show(root.transform, root.name);
		}

		/// <summary>A button shows its label; the texts under it are not listed again.</summary>
		static void Show(Transform t, string path, bool inButton = false)
		{
			if (!t.gameObject.activeInHierarchy || t.GetComponent<Canvas>() is Canvas c && !c.enabled) return;
			if (t.tag.StartsWith("Player")) Console.WriteLine($"  [{t.tag}] {path} at {t.position}");
			if (t.GetComponent<Button>() is Button b && b.enabled)
			{
				Console.WriteLine($"  [button] {path} \"{b.GetComponentInChildren<Text>()?.text}\"{(b.interactable ? "" : " (disabled)")}");
				inButton = true;
			}
			else if (t.GetComponent<InputField>() is InputField f && f.enabled) Console.WriteLine($"  [input] {path}: \"{f.text}\"");
			else if (t.GetComponent<Text>() is Text x && x.enabled && x.text != "" && !inButton) Console.WriteLine($"  {path}: \"{x.text}\"");
			else if (t.GetComponent<Image>() is Image i && i.enabled && i.sprite) Console.WriteLine($"  [image] {path}: {i.sprite.name}{(i.color == Color.gray ? " (locked)" : "")}");
			foreach (Transform child in t) Show(child, path + "/" + child.name, inButton);
		}
	}
}
