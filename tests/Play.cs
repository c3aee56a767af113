using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>Starts a scene the way the host does, types commands and keeps what was logged.</summary>
	public sealed class Play : System.IDisposable
	{
		public readonly List<string> Log = new List<string>();
		readonly Shell shell = new Shell();

		/// <summary>Starts with an empty save unless keepSave; setup runs on the emptied engine and server, before the scene.</summary>
		public Play(string scene, bool keepSave = false, System.Action setup = null)
		{
			PhotonHost.Reset();
			EngineLoop.Reset();
			var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unitygame-tests-" + System.Environment.ProcessId);
			if (!keepSave && System.IO.Directory.Exists(path)) System.IO.Directory.Delete(path, true);
			System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", path);
			Scenes.Register();
			setup?.Invoke();
			Application.logMessageReceived += OnLog;
			shell.Start(scene);
		}

		/// <summary>A save with a player name, then the scene.</summary>
		public static Play Named(string scene, System.Action setup = null)
		{
			using (new Play("Top")) { UnityGame.App.Manager.SaveManager.Instance.Game.PlayerName = "Alice"; UnityGame.App.Manager.SaveManager.Instance.Save(); }
			return new Play(scene, keepSave: true, setup);
		}

		void OnLog(string message, string stack, LogType type) => Log.Add(message);

		public Play Do(params string[] commands)
		{
			foreach (var c in commands) shell.Execute(c);
			return this;
		}

		public string Text(string path) => Shell.Find<UnityEngine.UI.Text>(path).text;

		/// <summary>Whether the text at the path is on screen.</summary>
		public bool Shown(string path) => Shell.Find<UnityEngine.UI.Text>(path) is UnityEngine.UI.Text t && UnityEngine.UI.Selectable.Shown(t);

		public void Dispose() => Application.logMessageReceived -= OnLog;
	}
}
