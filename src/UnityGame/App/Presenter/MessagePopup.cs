/*
 * Generic message popup with either one centered button or two side buttons. Each open reads a
 * PopupParam, hides all buttons and shows the set for its ShowType; the left and center buttons
 * share Callback0 and the right button runs Callback1. A click runs the callback, then closes the
 * popup unless IsContinue is set, and plays the decide sound either way.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using UnityGame.App.Manager;
using UnityGame.Core.UI;
using UnityGame.Utility;
using UnityGame.Core;

namespace UnityGame.App.Presenter
{
    public class MessagePopup : Core.UI.UIBase
    {
		[SerializeField]
		private Text _Text;

		[SerializeField]
		private Button _BtnLeft;

		[SerializeField]
		private Button _BtnRight;

		[SerializeField]
		private Button _BtnCenter;

		public enum ShowType
		{
			One,
			Two
		}

		public class PopupParam
		{
			public ShowType ShowType { get; set; }
			public string Message { get; set; }
			public string BtnTextId0 { get; set; }
			public UnityAction Callback0 { get; set; }
			public string BtnTextId1 { get; set; }
			public UnityAction Callback1 { get; set; }
			public bool IsContinue { get; set; }
		}

		private void Start()
		{
			// Shared by the open handler and both click handlers; null means the popup has not
			// opened or has already closed, and clicks are ignored then.
			PopupParam param = null;

			this.OnOpen().Subscribe(_ =>
			{
				// The nested PopupParam arrives wrapped in the UI-layer _PopupParam, put there
				// with SetParam before Show.
				param = _PopupParam.GetParam<PopupParam>();

				_BtnLeft.gameObject.SetActive(false);
				_BtnRight.gameObject.SetActive(false);
				_BtnCenter.gameObject.SetActive(false);
				_Text.text = param.Message;

				switch (param.ShowType)
				{
					case ShowType.One:
						_BtnCenter.gameObject.SetActive(true);
						_BtnCenter.gameObject.GetChildText().text = TextData.Get(param.BtnTextId0);
						break;

					case ShowType.Two:
						_BtnLeft.gameObject.SetActive(true);
						_BtnLeft.gameObject.GetChildText().text = TextData.Get(param.BtnTextId0);
						_BtnRight.gameObject.SetActive(true);
						_BtnRight.gameObject.GetChildText().text = TextData.Get(param.BtnTextId1);
						break;
				}
			});

			Observable.Merge(_BtnLeft.OnClickAsObservable(), _BtnCenter.OnClickAsObservable())
				.ThrottleFirst(TimeSpan.FromSeconds(0.1f))
				.Where(_ =>
				{
					return (param != null);
				})
				.Subscribe(_ =>
				{
					// The callback runs before IsContinue is read, so it can set that flag to keep
					// the popup open for this click.
					param.Callback0?.Invoke();

					if (param.IsContinue == false)
					{
						param = null;
						base.Close();
					}

					PlaySeDecide();
				});

			_BtnRight.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.1f))
				.Where(_ =>
				{
					return (param != null);
				})
				.Subscribe(_ =>
				{
					param.Callback1?.Invoke();

					if (param.IsContinue == false)
					{
						param = null;
						base.Close();
					}

					PlaySeDecide();
				});
		}

		/// <summary>
		/// One-button form whose center button shows the Common_Ok text.
		/// </summary>
		public static PopupParam GetParamOne(string msg)
		{
			return new PopupParam()
			{
				ShowType = ShowType.One,
				Message = msg,
				BtnTextId0 = "Common_Ok",
			};
		}

		/// <summary>
		/// btnid0 labels the left button, tied to Callback0; btnid1 labels the right button, tied
		/// to Callback1.
		/// </summary>
		public static PopupParam GetParamTwo(string msg, string btnid0, string btnid1)
		{
			return new PopupParam()
			{
				ShowType = ShowType.Two,
				Message = msg,
				BtnTextId0 = btnid0,
				BtnTextId1 = btnid1,
			};
		}
	}
}
