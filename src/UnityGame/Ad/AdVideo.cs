// Stand-in for the ad network's reward video: always loaded, and completes when shown.
using System;
using UniRx;
using UnityEngine.Events;

namespace UnityGame.Ad
{
	public static class AdVideo
	{
		/// <summary>
		/// True while a video is loaded.
		/// </summary>
		public static IObservable<bool> StreamLoad { get; } = new ReactiveProperty<bool>(true);

		public static void Show(UnityAction onRewarded)
		{
			UnityEngine.Debug.Log("Ad: reward video shown");
			onRewarded?.Invoke();
		}
	}
}
