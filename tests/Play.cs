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

		/// <summary>Starts with an empty save unless keepSave.</summary>
		public Play(string scene, bool keepSave = false)
		{
			EngineLoop.Reset();
			var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unitygame-tests");
			if (!keepSave && System.IO.Directory.Exists(path)) System.IO.Directory.Delete(path, true);
			System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", path);
			Scenes.Register();
			Application.logMessageReceived += OnLog;
			shell.Start(scene);
		}

		void OnLog(string message, string stack, LogType type) => Log.Add(message);

		public Play Do(params string[] commands)
		{
			foreach (var c in commands) shell.Execute(c);
			return this;
		}

		public string Text(string path) => GameObject.Find(path).GetComponent<UnityEngine.UI.Text>().text;

		/// <summary>Whether the text at the path is on screen.</summary>
		public bool Shown(string path) => GameObject.Find(path)?.GetComponent<UnityEngine.UI.Text>() is UnityEngine.UI.Text t && UnityEngine.UI.Selectable.Shown(t);

		public void Dispose() => Application.logMessageReceived -= OnLog;
	}
}
