using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityGame.App.Manager
{
	/// <summary>
	/// Plays the music and the sound effects, as the settings allow.
	/// </summary>
	public class SoundManager : Core.Singleton<SoundManager>
	{
		public enum Bgm { None, Battle, Battle2, Battle3, Suddendeath, Win, Lose }

		public enum Se { None, Decide, Warp, Win, Lose }

		[SerializeField]
		AudioSource _Bgm;

		[SerializeField]
		AudioSource _Se;

		/// <summary>
		/// Clips named after the Bgm and Se values.
		/// </summary>
		[SerializeField]
		List<AudioClip> _Clips = new List<AudioClip>();

		bool _IsSe = true;

		void Start()
		{
			var config = SaveManager.Instance.Config;
			SetSoundSetting(config.IsSe, config.IsBgm);
		}

		/// <summary>
		/// Plays a track in a loop, fading it in over fadeSec; None stops the music.
		/// </summary>
		public void PlayBgm(Bgm bgm, float fadeSec = 0)
		{
			_Bgm.clip = _Clips.Find(x => x.name == bgm.ToString());
			if (bgm == Bgm.None) _Bgm.Stop(); else _Bgm.Play();
			StopAllCoroutines();
			StartCoroutine(FadeIn(fadeSec));
		}

		IEnumerator FadeIn(float fadeSec)
		{
			for (float t = 0; t < fadeSec; t += Time.deltaTime)
			{
				_Bgm.volume = t / fadeSec;
				yield return null;
			}
			_Bgm.volume = 1;
		}

		public void PlaySe(Se se)
		{
			if (!_IsSe || se == Se.None) return;
			_Se.clip = _Clips.Find(x => x.name == se.ToString());
			_Se.Play();
		}

		public void SetSoundSetting(bool se, bool bgm)
		{
			_IsSe = se;
			_Bgm.mute = !bgm;
		}
	}
}
