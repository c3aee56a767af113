/*
 * Name entry popup: fills the input from the popup parameter on open, keeps decide disabled while
 * the text is empty, and writes the text back into the parameter on decide.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityGame.App.Manager;
using UnityGame.Core.UI;
using UnityGame.Utility;
using UnityGame.Core;

namespace UnityGame.App.Presenter
{
    public class SettingName : Core.UI.UIBase
    {
		private void Start()
		{
			Button btnDecide = _UI.FindObject("ButtonDecide")
				.GetComponent<Button>();

			InputField input = GetComponentInChildren<InputField>(true);
			input.OnEndEditAsObservable()
				.Subscribe(x =>
				{
					btnDecide.interactable = (x.Length > 0);
				});

			OnOpen().Subscribe(_ =>
			{
				input.text = _PopupParam.GetParam<string>();
				btnDecide.interactable = (input.text.Length > 0);
			});

			OnDecideObservable()
				.Subscribe(_ =>
				{
					_PopupParam.SetParam(input.text);
				});
		}
	}
}
