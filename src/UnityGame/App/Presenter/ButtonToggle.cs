/*
 * On/off toggle button that swaps its sprite and localized label and publishes each new state to
 * OnStream subscribers. Start wires the click handler and replaces the no-op _Set. Init defers its
 * call by one frame so that the value goes through the _Set built in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Manager;
using UnityGame.Core;
using UnityGame.Utility;

using System;
using UniRx;


namespace UnityGame.App.Presenter
{
	public class ButtonToggle : MonoBehaviour, IObservableEx<bool>
	{
		[SerializeField] Sprite _SpriteOn  = null;
		[SerializeField] Sprite _SpriteOff = null;

		Subject<bool> _Stream = null;
		System.Action<bool> _Set = ( bool _ ) => {};


		void Start()
		{
			var btn  = gameObject.GetButton();
			var img  = gameObject.GetImage();
			var txt  = GetComponentInChildren<Text>();
			var isOn = true;

			btn .OnClickAsObservable().ThrottleFirst( TimeSpan.FromSeconds( 0.1f ) ).Subscribe( _ =>
			{
				// The state is flipped through _Set before publishing, so subscribers receive the
				// new value.
				_Set( ! isOn );
				_Stream?.OnNext( isOn );
				SoundManager.Instance.PlaySe( SoundManager.Se.Decide );
			} );

			_Set = ( x =>
			{
				isOn     = x;
				img.sprite = isOn ? _SpriteOn : _SpriteOff;
				txt.text = isOn ? TextData.Get( "Setting_On" ) : TextData.Get( "Setting_Off" );
			} );
		}

		public void Init( bool on )
		{
			Observable.NextFrame().Subscribe( _ => _Set?.Invoke( on ) );
		}

		/// <summary>
		/// The subject is created on first request, and until then clicks publish nothing.
		/// </summary>
		IObservable<bool> IObservableEx<bool>.OnStream() { return _Stream ?? ( _Stream = new Subject<bool>() ); }
	}
}
