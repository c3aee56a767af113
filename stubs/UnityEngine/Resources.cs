// Stand-in for UnityEngine: Resources, SceneManager, Application and Debug.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>Data assets as JSON and text files under <see cref="Root"/>; prefabs from builders registered by path.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, Func<GameObject>> builders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Registers the code that builds the prefab at a path (what Unity reads from an asset file).</summary>
		public static void RegisterPrefab(string path, Func<GameObject> build)
		{
			builders[path] = build;
			loaded.Remove(path);
		}

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		public static Object Load(string path, Type type = null)
		{
			type ??= typeof(Object);
			if (loaded.TryGetValue(path, out var cached) && type.IsInstanceOfType(cached)) return cached;
			Object asset = null;
			if (builders.TryGetValue(path, out var build) && type.IsAssignableFrom(typeof(GameObject)))
				asset = EngineLoop.BuildAsset(build);
			else if (typeof(ScriptableObject).IsAssignableFrom(type) && File.Exists(Path.Combine(Root, path + ".json")))
				asset = (Object)JsonUtility.FromJson(File.ReadAllText(Path.Combine(Root, path + ".json")), type);
			else if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				var file = Directory.Exists(Path.GetDirectoryName(Path.Combine(Root, path)))
					? Directory.GetFiles(Path.GetDirectoryName(Path.Combine(Root, path)), Path.GetFileName(path) + ".*").FirstOrDefault() : null;
				if (file != null) asset = new TextAsset { text = File.ReadAllText(file) };
			}
			if (asset == null) return null;
			asset.name = Path.GetFileName(path);
			return loaded[path] = asset;
		}

		public static ResourceRequest LoadAsync(string path) => LoadAsync<Object>(path);

		/// <summary>Finishes on the next frame.</summary>
		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			var request = new ResourceRequest();
			void Done() { EngineLoop.FrameStarted -= Done; request.asset = Load(path, typeof(T)); request.isDone = true; }
			EngineLoop.FrameStarted += Done;
			return request;
		}
	}

	public static class Application
	{
		/// <summary>
		/// A fixed default unless set; Unity reads the identifier from the player settings.
		/// </summary>
		public static string identifier { get; set; } = "com.example.game";
		/// <summary>
		/// Fixed unless set; Unity reports the language of the operating system.
		/// </summary>
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		/// <summary>From UNITY_PERSISTENT_DATA_PATH, else a folder under the user's home.</summary>
		public static string persistentDataPath
		{
			get
			{
				var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unitygame");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static event Action<string, string, LogType> logMessageReceived;

		/// <summary>There is no browser: the URL is printed.</summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

		internal static void Log(string message, LogType type)
		{
			Console.WriteLine(type == LogType.Log ? message : $"{type}: {message}");
			// The stack trace argument is always empty here; Unity passes one.
			logMessageReceived?.Invoke(message, "", type);
		}
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public enum SystemLanguage { Chinese, English, Japanese, ChineseSimplified, ChineseTraditional, Unknown }

	public static class Debug
	{
		public static void Log(object message) => Application.Log(message?.ToString() ?? "Null", LogType.Log);
		public static void LogWarning(object message) => Application.Log(message?.ToString(), LogType.Warning);
		public static void LogError(object message) => Application.Log(message?.ToString(), LogType.Error);
		public static void LogException(Exception exception) => Application.Log(exception.ToString(), LogType.Exception);
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public bool isLoaded => SceneManager.loaded.Contains(name);
		/// <summary>
		/// Returns every root object still alive, whatever scene it came from and DontDestroyOnLoad
		/// ones included; Unity returns only this scene's roots, and keeps DontDestroyOnLoad
		/// objects in a scene of their own.
		/// </summary>
		public GameObject[] GetRootGameObjects() => EngineLoop.objects.Where(x => x.transform.parent == null).ToArray();
	}

	/// <summary>Scenes are built by code the host registers under each scene's name.</summary>
	public static class SceneManager
	{
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static string pending, active = "";
		static LoadSceneMode pendingMode;
		internal static readonly List<string> loaded = new List<string>();

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static void RegisterScene(string name, Action build) => builders[name] = build;

		public static Scene GetActiveScene() => new Scene { name = active };
		public static Scene GetSceneByName(string name) => new Scene { name = name };
		public static int sceneCount => loaded.Count;
		public static Scene GetSceneAt(int index) => new Scene { name = loaded[index] };

		/// <summary>Loads at the end of the frame: in Single mode what is not DontDestroyOnLoad goes first; the new scene is built and woken.</summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (!builders.ContainsKey(sceneName)) { Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it is not in the build settings"); return; }
			pending = sceneName;
			pendingMode = mode;
		}

		internal static void LoadPending()
		{
			if (pending == null) return;
			var name = pending;
			pending = null;
			if (pendingMode == LoadSceneMode.Single)
			{
				foreach (var go in EngineLoop.objects.Where(x => x.transform.parent == null && !x.dontDestroy).ToList()) go.DestroyNow();
				loaded.Clear();
				active = name;
			}
			loaded.Add(name);
			EngineLoop.Deferred++;
			try { builders[name](); }
			finally { EngineLoop.Deferred--; }
			EngineLoop.WakePending();
			sceneLoaded?.Invoke(GetSceneByName(name), pendingMode);
		}
	}

	public enum LoadSceneMode { Single, Additive }
}
