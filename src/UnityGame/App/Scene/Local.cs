/*
 * Local-play menu scene. One frame after starting, it opens the password screen only when the
 * parameter's type is `Leader`; otherwise it opens the local menu. When it is returned to with a
 * `SceneParam`, it turns the `ErrorCode` left by the lobby's connection coroutines into a message
 * popup.
 */
using UniRx;
using UnityEngine.Events;
using UnityGame.Utility;

namespace UnityGame.App.Scene
{
	/// <summary>
	/// ローカル
	/// </summary>
	public class Local : Base
	{
		/// <summary>
		/// 接続タイプ
		/// </summary>
		public enum ConnectType
		{
			Member = 0,
			Leader,
			Both,
		}

		/// <summary>
		/// エラー
		/// </summary>
		public enum ErrorCode
		{
			None = 0,
			NotFound,
			Exist,
			Unknown,
		}

		/// <summary>
		/// シーンパラメーター
		/// </summary>
		public class SceneParam
		{
			/// <summary>
			/// 接続タイプ
			/// </summary>
			public ConnectType ConnectType { get; set; }

			/// <summary>
			/// エラー
			/// </summary>
			public ErrorCode ErrorCode { get; set; }
		}

		/// <summary>
		/// 起動処理
		/// </summary>
		void Start()
		{
			//UIを出て一フレームのメニュー表示
			Observable.NextFrame()
				.Subscribe(_ => {
					var param = _Param as SceneParam;
					// A null parameter, `Member` or `Both` all lead to the local menu.
					if (param == null || param.ConnectType != ConnectType.Leader)
						Manager.UIManager.Instance.Show(nameof(Presenter.LocalMenu));
					else
						Manager.UIManager.Instance.Show(nameof(Presenter.LocalPassword));
				});

			//エラー確認
			if (_Param is SceneParam)
			{
				var param = _Param as SceneParam;
				string message = string.Empty;

				switch (param.ErrorCode)
				{
					case ErrorCode.NotFound:	{ message = TextData.Get("Error_Local1"); break; }
					case ErrorCode.Exist:		{ message = TextData.Get("Error_Local2"); break; }
					case ErrorCode.Unknown:		{ message = TextData.Get("Error1"); break; }
				}

				// `None`, or any code without a case above, leaves `message` empty, so no popup is
				// shown.
				if(!string.IsNullOrEmpty(message))
					Manager.UIManager.Instance.Show(nameof(Presenter.MessagePopup), new Core.UI.PopupParam().SetParam(Presenter.MessagePopup.GetParamOne( message)));
			}
		}
	}
}
