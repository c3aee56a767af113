/*
 * One row of the settings screen, with its behavior picked by the serialized _Content value. The
 * name row edits the player name through the SettingName popup, the display, sound effect and
 * music rows bind a toggle to a saved config flag, and the tutorial row fades into the Tutorial
 * scene; Restore sets nothing up. Every change is written to storage as soon as it is made.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using UnityGame.App.Network;
using UnityGame.App.Manager;
using UnityGame.Core.UI;
using UnityGame.Utility;
using UnityGame.Core;
using UnityGame.App.Scene;
using System;

namespace UnityGame.App.Presenter
{
    public class SettingContent : MonoBehaviour
    {
		private enum Content
		{
			Name,
			Display,
			Se,
			Bgm,
			Tutorial,
			Restore,
		}

		[SerializeField]
		private Content _Content;

		private void Start()
		{
			var save = SaveManager.Instance;

			switch (_Content)
			{
				case Content.Name:
					{
						var text = transform.Find("TextName")
							.GetComponent<Text>();

						text.text = TextData.Get("Setting3")
							.Replace("{name}", save.Game.PlayerName);

						GetComponentInChildren<Button>()
							.OnClickAsObservable()
							.ThrottleFirst(TimeSpan.FromSeconds(0.1f))
							.Subscribe(x =>
							{
								// The current name goes in as the popup parameter; on close the
								// same uiParam is read back, where SettingName writes the entered
								// text on decide.
								var uiParam = new PopupParam()
									.SetParam(save.Game.PlayerName);
								var param = UIManager.Instance.Show(nameof(SettingName), uiParam);
								param.SetClose(() =>
								{
									save.Game.PlayerName = uiParam.GetParam<string>();
									text.text = TextData.Get("Setting3")
										.Replace("{name}", save.Game.PlayerName);
									save.Save();
								});
								SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
							});
					}
					break;

				case Content.Display:
					{
						GetComponentInChildren<IObservableEx<bool>>()
							.OnStream()
							.Subscribe(x =>
							{
								save.Config.IsShowName = x;
								save.Save();
							});
						GetComponentInChildren<ButtonToggle>()
							.Init(save.Config.IsShowName);
					}
					break;

				case Content.Se:
					{
						GetComponentInChildren<IObservableEx<bool>>()
							.OnStream()
							.Subscribe(x =>
							{
								save.Config.IsSe = x;
								save.Save();
								// Both flags are passed together so the sound manager receives the
								// current value of each.
								SoundManager.Instance?.SetSoundSetting(save.Config.IsSe, save.Config.IsBgm);
							});
						GetComponentInChildren<ButtonToggle>()
							.Init(save.Config.IsSe);
					}
					break;

				case Content.Bgm:
					{
						GetComponentInChildren<IObservableEx<bool>>()
							.OnStream()
							.Subscribe(x =>
							{
								save.Config.IsBgm = x;
								save.Save();
								SoundManager.Instance?.SetSoundSetting(save.Config.IsSe, save.Config.IsBgm);
							});
						GetComponentInChildren<ButtonToggle>()
							.Init(save.Config.IsBgm);
					}
					break;

				case Content.Tutorial:
					{
						GetComponentInChildren<Button>()
							.OnClickAsObservable()
							.ThrottleFirst(TimeSpan.FromSeconds(0.1f))
							.First()
							.Subscribe(x =>
							{
								Singleton<FadeManager>.Instance.WhiteOut(1.0f, () =>
								{
									Singleton<SceneManager>.Instance.Change(nameof(Tutorial), true);
								});
								SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
							});
					}
					break;

				case Content.Restore:
					break;
			}
		}
	}
}
