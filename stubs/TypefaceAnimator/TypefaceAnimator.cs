// Replacement for TypefaceAnimator: reveals the sibling Text over `duration` seconds after Play().
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniEx
{
	public class TypefaceAnimator : MonoBehaviour
	{
		string full;
		bool playing;
		float _progress;

		public UnityEvent onStart = new UnityEvent();
		public UnityEvent onComplete = new UnityEvent();
		public float duration = 1;

		/// <summary>0 to 1; setting 1 finishes the reveal at once.</summary>
		public float progress
		{
			get => _progress;
			set
			{
				_progress = Mathf.Clamp01(value);
				var text = GetComponent<Text>();
				text.text = full.Substring(0, (int)(full.Length * _progress));
				if (_progress < 1 || !playing) return;
				playing = false;
				onComplete.Invoke();
			}
		}

		public void Play()
		{
			full = GetComponent<Text>().text;
			playing = true;
			onStart.Invoke();
			progress = duration > 0 ? 0 : 1;
		}

		void Update()
		{
			if (playing) progress += Time.deltaTime / duration;
		}
	}
}
