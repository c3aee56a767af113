using System;
using UniRx;

namespace UnityGame.Touch
{
	/// <summary>
	/// A press held long.
	/// </summary>
	public interface IObservableLongTap
	{
		IObservable<Unit> OnLongTap();
	}
}
