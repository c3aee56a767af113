using UnityEngine;
using UnityGame.Core.UI;

namespace UnityGame.App.Manager
{
	/// <summary>
	/// Opens the popups by name, from the prefabs under Resources/UI.
	/// </summary>
	public class UIManager : Core.Singleton<UIManager>
	{
		/// <summary>
		/// The canvas the popups go under.
		/// </summary>
		[SerializeField]
		Transform _Root;

		protected override void Awake()
		{
			base.Awake();
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnLoaded;
		}

		void OnDestroy() => UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnLoaded;

		/// <summary>
		/// The popups belong to the scene they were opened in.
		/// </summary>
		void OnLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
		{
			foreach (Transform ui in _Root) Destroy(ui.gameObject);
		}

		/// <summary>
		/// Opens the UI named `uiName` with the param (a new one when null) and returns the param.
		/// </summary>
		public PopupParam Show(string uiName, PopupParam param = null)
		{
			var ui = _Root.Find(uiName)?.GetComponent<UIBase>();
			if (!ui)
			{
				ui = Instantiate(Resources.Load<GameObject>("UI/" + uiName), _Root).GetComponent<UIBase>();
				ui.name = uiName;
			}
			ui.transform.SetAsLastSibling();
			param = param ?? new PopupParam();
			param.UIBase = ui;
			ui.Open(param);
			return param;
		}
	}
}
