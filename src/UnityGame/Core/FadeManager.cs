using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace UnityGame.Core
{
	/// <summary>
	/// Full-screen white fade.
	/// </summary>
	public class FadeManager : Singleton<FadeManager>
	{
		/// <summary>
		/// The white cover.
		/// </summary>
		[SerializeField]
		CanvasGroup _Group;

		/// <summary>
		/// True while any fade runs.
		/// </summary>
		public bool IsFading { get; private set; }

		/// <summary>
		/// True while a scene change owns the fade.
		/// </summary>
		public bool IsTransition { get; internal set; }

		/// <summary>
		/// True once the screen is fully white.
		/// </summary>
		public bool IsWhite => _Group.alpha >= 1;

		/// <summary>
		/// Fades from white to the screen.
		/// </summary>
		public void WhiteIn(float sec, UnityAction onComplete = null) => Fade(0, sec, onComplete);

		/// <summary>
		/// Fades the screen to white.
		/// </summary>
		public void WhiteOut(float sec, UnityAction onComplete = null) => Fade(1, sec, onComplete);

		void Fade(float to, float sec, UnityAction onComplete)
		{
			StopAllCoroutines();
			StartCoroutine(FadeRoutine(_Group.alpha, to, sec, onComplete));
		}

		IEnumerator FadeRoutine(float from, float to, float sec, UnityAction onComplete)
		{
			IsFading = true;
			for (float t = 0; t < sec; t += Time.unscaledDeltaTime)
			{
				_Group.alpha = Mathf.Lerp(from, to, t / sec);
				yield return null;
			}
			_Group.alpha = to;
			IsFading = false;
			onComplete?.Invoke();
		}
	}
}
