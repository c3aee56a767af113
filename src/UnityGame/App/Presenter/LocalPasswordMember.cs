/*
 * Password popup for joining a local battle as a member: it edits the saved password, enables the
 * decide button only while one is entered, and on decide saves it, sets it as the local network
 * password and moves to the Lobby scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityGame.App.Network;
using UnityGame.App.Manager;
using UnityGame.Core.UI;
using UnityGame.Utility;
using UnityGame.Core;
using static UnityGame.App.Scene.Local;

namespace UnityGame.App.Presenter
{
    public class LocalPasswordMember : Core.UI.UIBase
    {
		[SerializeField]
		private Button _BtnBack;

		[SerializeField]
		private InputField _InputField;

		private void Start()
		{
			// Clicks are throttled to one per 0.1 seconds and ignored while the UI is hidden; the
			// close happens one frame later.
			_BtnBack
				.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.1f))
				.Where(_ =>
				{
					return this._UI.activeSelf;
				})
				.DelayFrame(1)
				.Do(_ =>
				{
					PlaySeDecide();
				})
				.Subscribe(_ =>
				{
					Close();
				});


			var save = SaveManager.Instance;
			var btnDecide = _UI.FindObject("ButtonDecide")
				?.GetComponent<Button>();

			_InputField
				.OnEndEditAsObservable()
				.Subscribe(x =>
				{
					// The password goes into save data at once but is only written to storage when
					// decide runs save.Save().
					save.Game.LocalBattle.Password = x;
					btnDecide.interactable = (x.Length > 0);
				});


			_InputField.text = save.Game.LocalBattle.Password;
			btnDecide.interactable = (_InputField.text.Length > 0);

			// 決定
			OnDecideObservable()
				.Subscribe(_ =>
				{
					save.Save();
					UnityGame.App.Network.Config.SetLocal(save.Game.LocalBattle.Password);
					SceneManager.Instance.Change("Lobby", true, new SceneParam() { ConnectType = ConnectType.Member });
				});
		}
    }
}
