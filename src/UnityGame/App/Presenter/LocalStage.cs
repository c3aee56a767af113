/*
 * Local battle stage selection: back returns to LocalMenu, and picking a stage stores its id in
 * Config and opens the LocalPassword popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityGame.App.Network;
using UnityGame.App.Manager;
using UnityGame.Core.UI;
using UnityGame.Utility;

namespace UnityGame.App.Presenter
{
    public class LocalStage : Core.UI.UIBase
    {
		[SerializeField]
		private Button _BtnBack;

		private void Start()
		{
			_BtnBack
				.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.1f))
				.Where(_ =>
				{
					return this._UI.activeSelf;
				})
				.DelayFrame(1)
				.Subscribe(_ =>
				{
					// Close is handed to the next popup as its open callback, so this screen
					// closes once that popup opens.
					UIManager.Instance.Show("LocalMenu", new PopupParam().SetOpen(Close));
					PlaySeDecide();
				});

			// ステージ
			GetComponent<StageSelectPresenter>()
				.OnSelected()
				.Subscribe(x =>
				{
					Config.StageId = x;
					UIManager.Instance.Show(nameof(LocalPassword), new PopupParam().SetOpen(Close));
				});
		}
	}
}
