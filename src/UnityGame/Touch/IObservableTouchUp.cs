using System;
using UniRx;

namespace UnityGame.Touch
{
	/// <summary>
	/// A tap: a short press and release.
	/// </summary>
	public interface IObservableTouchUp
	{
		IObservable<Unit> OnTouchUp();
	}
}
