using UnityEngine;

namespace UnityGame.App
{
	/// <summary>
	/// The program's start: creates the managers, then opens the tutorial until it has been
	/// played, else the title.
	/// </summary>
	public class Boot : MonoBehaviour
	{
		[SerializeField]
		GameObject _Managers;

		void Start()
		{
			if (!Manager.SceneManager.Instance) Instantiate(_Managers);
			var scene = Manager.SaveManager.Instance.Config.IsTutorial ? nameof(Scene.Top) : nameof(Scene.Tutorial);
			Manager.SceneManager.Instance.Change(scene);
		}
	}
}
