using System;
using UniRx;
using UnityEngine;

namespace UnityGame.App.Scene
{
	/// <summary>
	/// Base of the scene classes.
	/// </summary>
	public class Base : MonoBehaviour
	{
		/// <summary>
		/// The param the scene was changed to with.
		/// </summary>
		protected object _Param;

		readonly Subject<SceneEventData> _Subject = new Subject<SceneEventData>();

		/// <summary>
		/// The scene's events, such as Showed once it has faded in.
		/// </summary>
		protected IObservable<SceneEventData> _Stream => _Subject;

		void Awake()
		{
			_Param = Manager.SceneManager.Instance ? Manager.SceneManager.Instance.Param : null;
		}

		/// <summary>
		/// Plays the decide sound.
		/// </summary>
		protected void PlaySe() => Manager.SoundManager.Instance?.PlaySe(Manager.SoundManager.Se.Decide);

		internal void Showed() => _Subject.OnNext(new SceneEventData { Event = SceneEvent.Showed });
	}
}
