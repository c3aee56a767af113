using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityGame.App.Manager;

namespace UnityGame.Core.UI
{
	/// <summary>
	/// Base of the popups and panels: `_UI` is the shown root.
	/// </summary>
	public class UIBase : MonoBehaviour
	{
		[SerializeField]
		protected GameObject _UI;

		protected PopupParam _PopupParam;

		readonly ReactiveProperty<bool> _IsOpen = new ReactiveProperty<bool>();
		readonly Subject<Unit> _Close = new Subject<Unit>();
		Subject<Unit> _Decide;

		/// <summary>
		/// Shows the UI with a param, then calls its open callback.
		/// </summary>
		public void Open(PopupParam param)
		{
			_PopupParam = param;
			Open();
		}

		public void Open()
		{
			_UI.SetActive(true);
			_IsOpen.Value = true;
			_PopupParam?.OnOpen?.Invoke();
		}

		public void Close()
		{
			if (!_IsOpen.Value) return;
			_UI.SetActive(false);
			_IsOpen.Value = false;
			_Close.OnNext(Unit.Default);
			_PopupParam?.OnClose?.Invoke();
		}

		/// <summary>
		/// Fires when opened, and at once while open.
		/// </summary>
		public IObservable<Unit> OnOpen() => _IsOpen.Where(x => x).Select(_ => Unit.Default);

		public IObservable<Unit> OnClose() => _Close;

		/// <summary>
		/// Fires on the "ButtonDecide" click; the UI closes after its subscribers have run.
		/// </summary>
		protected IObservable<Unit> OnDecideObservable()
		{
			if (_Decide == null)
			{
				_Decide = new Subject<Unit>();
				_UI.FindObject("ButtonDecide").GetComponent<Button>().OnClickAsObservable()
					.ThrottleFirst(TimeSpan.FromSeconds(0.1f))
					.Subscribe(_ =>
					{
						PlaySeDecide();
						_Decide.OnNext(Unit.Default);
						Close();
					});
			}
			return _Decide;
		}

		protected void PlaySeDecide() => SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
	}
}
