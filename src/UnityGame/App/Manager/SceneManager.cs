using UnityEngine;
using UnityEngine.SceneManagement;
using UnityGame.Core;

namespace UnityGame.App.Manager
{
	/// <summary>
	/// Changes scene behind the white fade and hands the param to the new scene.
	/// </summary>
	public class SceneManager : Singleton<SceneManager>
	{
		const float FadeSec = 0.5f;

		/// <summary>
		/// The param of the last change, read by the new scene's Base.
		/// </summary>
		public object Param { get; private set; }

		protected override void Awake()
		{
			base.Awake();
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnLoaded;
		}

		void OnDestroy() => UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnLoaded;

		/// <summary>
		/// Fades out (unless the screen is white already), loads the scene alone or beside the
		/// others, then fades in.
		/// </summary>
		public void Change(string scene, bool isSingle = true, object param = null)
		{
			Param = param;
			UnityEngine.Events.UnityAction load = () => UnityEngine.SceneManagement.SceneManager.LoadScene(scene, isSingle ? LoadSceneMode.Single : LoadSceneMode.Additive);
			var fade = FadeManager.Instance;
			if (!fade)
			{
				load();
				return;
			}
			fade.IsTransition = true;
			if (fade.IsWhite) load();
			else fade.WhiteOut(FadeSec, load);
		}

		public bool IsExist(string scene) => UnityEngine.SceneManagement.SceneManager.GetSceneByName(scene).isLoaded;

		void OnLoaded(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
		{
			var fade = FadeManager.Instance;
			if (fade && fade.IsTransition) fade.WhiteIn(FadeSec, () => { fade.IsTransition = false; Showed(); });
			else StartCoroutine(ShowedNextFrame());
		}

		/// <summary>
		/// After the new scene has started.
		/// </summary>
		System.Collections.IEnumerator ShowedNextFrame()
		{
			yield return null;
			Showed();
		}

		static void Showed()
		{
			foreach (var scene in FindObjectsOfType<Scene.Base>()) scene.Showed();
		}
	}
}
