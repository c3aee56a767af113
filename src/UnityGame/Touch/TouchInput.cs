using System;
using UniRx;
using UnityEngine;

namespace UnityGame.Touch
{
	/// <summary>
	/// Taps and long taps from the mouse: a short press and release that does not drag is a tap;
	/// holding it still is a long tap, each frame.
	/// </summary>
	public class TouchInput : MonoBehaviour, IObservableTouchUp, IObservableLongTap
	{
		[SerializeField]
		float _TapSec = 0.3f;

		[SerializeField]
		float _LongTapSec = 0.5f;

		/// <summary>
		/// Pixels a press may move and still be a tap.
		/// </summary>
		[SerializeField]
		float _DragPixels = 10f;

		readonly Subject<Unit> _TouchUp = new Subject<Unit>();
		readonly Subject<Unit> _LongTap = new Subject<Unit>();
		float _PressTime;
		Vector3 _PressPos;
		bool _IsDrag;

		public IObservable<Unit> OnTouchUp() => _TouchUp;

		public IObservable<Unit> OnLongTap() => _LongTap;

		void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				_PressTime = Time.time;
				_PressPos = Input.mousePosition;
				_IsDrag = false;
			}
			if (!Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0)) return;
			_IsDrag |= (Input.mousePosition - _PressPos).magnitude > _DragPixels;
			var held = Time.time - _PressTime;
			if (Input.GetMouseButtonUp(0) && !_IsDrag && held <= _TapSec) _TouchUp.OnNext(Unit.Default);
			else if (Input.GetMouseButton(0) && !_IsDrag && held >= _LongTapSec) _LongTap.OnNext(Unit.Default);
		}
	}
}
