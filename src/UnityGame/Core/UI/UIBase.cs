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

		bool _IsOpen;
		readonly Subject<Unit> _Open = new Subject<Unit>();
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
			_IsOpen = true;
			_Open.OnNext(Unit.Default);
			_PopupParam?.OnOpen?.Invoke();
		}

		public void Close()
		{
			if (!_IsOpen) return;
			_UI.SetActive(false);
			_IsOpen = false;
			_Close.OnNext(Unit.Default);
			_PopupParam?.OnClose?.Invoke();
		}

		/// <summary>
		/// Fires at each open, and at once when subscribed while open.
		/// </summary>
		public IObservable<Unit> OnOpen() => _IsOpen ? Observable.Merge(Observable.Return(Unit.Default), _Open) : _Open;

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
