using UnityEngine;

namespace UnityGame.Core
{
	/// <summary>
	/// One instance kept across scenes; a second one destroys itself.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T _Instance;

		/// <summary>
		/// The instance, or null when there is none.
		/// </summary>
		public static T Instance => _Instance ? _Instance : null;

		protected virtual void Awake()
		{
			if (Instance && Instance != this)
			{
				Destroy(gameObject);
				return;
			}
			_Instance = this as T;
			DontDestroyOnLoad(gameObject);
		}
	}
}
