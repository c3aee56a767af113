// Replacement for UniRx: Observable factories, operators, Subscribe, AddTo and uGUI events on System.Reactive, timed by the engine frame clock.
using System;
using System.Collections;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
	public static class Observable
	{
		static readonly Action<Exception> Throw = e => throw e;
		static readonly Action Nop = () => { };

		public static IObservable<T> Return<T>(T value) => Rx.Return(value);
		public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, FrameClock.Scheduler);
		public static IObservable<Unit> NextFrame() => Return(Unit.Default).DelayFrame(1);
		public static IObservable<T> Merge<T>(params IObservable<T>[] sources) => Rx.Merge(sources);

		/// <summary>Runs the coroutine on subscribe; it keeps running after the observer stops, and ends when the subscription is disposed.</summary>
		public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine) => new AnonObservable<T>(o =>
		{
			var w = new CoroutineObserver<T>(o);
			EngineLoop.StartCoroutine(Run(coroutine(w), w));
			return w;
		});

		static IEnumerator Run<T>(IEnumerator routine, CoroutineObserver<T> w)
		{
			while (!w.Disposed && routine.MoveNext()) yield return routine.Current;
		}

		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
		public static IObservable<R> Select<T, R>(this IObservable<T> source, Func<T, R> selector) => Rx.Select(source, selector);
		public static IObservable<R> SelectMany<T, R>(this IObservable<T> source, IObservable<R> other) => Rx.SelectMany(source, other);
		public static IObservable<R> SelectMany<T, R>(this IObservable<T> source, Func<T, IObservable<R>> selector) => Rx.SelectMany(source, selector);
		public static IObservable<T> First<T>(this IObservable<T> source) => Rx.FirstAsync(source);
		public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source) => Rx.FirstOrDefaultAsync(source);
		public static IObservable<T> Take<T>(this IObservable<T> source, int count) => Rx.Take(source, count);
		public static IObservable<T> Merge<T>(this IObservable<T> source, IObservable<T> other) => other == null ? source : Rx.Merge(source, other);
		public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext) => Rx.Do(source, onNext);
		public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Timeout(source, dueTime, FrameClock.Scheduler);
		public static IObservable<R> Cast<T, R>(this IObservable<T> source) => Rx.Select(source, x => (R)(object)x);
		public static IConnectableObservable<T> PublishLast<T>(this IObservable<T> source) => new Connectable<T>(Rx.PublishLast(source));

		/// <summary>Passes a value, then drops values until dueTime has passed on the frame clock.</summary>
		public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Defer(() =>
		{
			var open = DateTimeOffset.MinValue;
			return Rx.Where(source, _ =>
			{
				var now = FrameClock.Scheduler.Now;
				if (now < open) return false;
				open = now + dueTime;
				return true;
			});
		});

		/// <summary>Delivers values and completion frameCount frames later; errors at once.</summary>
		public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount) => Rx.Create<T>(o =>
		{
			var off = false;
			var sub = source.Subscribe(new AnonObserver<T>(
				x => FrameClock.After(frameCount, () => { if (!off) o.OnNext(x); }),
				o.OnError,
				() => FrameClock.After(frameCount, () => { if (!off) o.OnCompleted(); })));
			return () => { off = true; sub.Dispose(); };
		});

		/// <summary>Polls isDone each frame; emits the operation once, then completes.</summary>
		public static IObservable<T> AsAsyncOperationObservable<T>(this T operation) where T : AsyncOperation => Rx.Create<T>(o =>
		{
			var off = false;
			void Poll()
			{
				if (off) return;
				if (!operation.isDone) { FrameClock.After(1, Poll); return; }
				o.OnNext(operation);
				o.OnCompleted();
			}
			Poll();
			return () => off = true;
		});

		public static IDisposable Subscribe<T>(this IObservable<T> source) => source.Subscribe(_ => { }, Throw, Nop);
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => source.Subscribe(onNext, Throw, Nop);
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) => source.Subscribe(onNext, onError, Nop);
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) => source.Subscribe(onNext, Throw, onCompleted);
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted) =>
			source.Subscribe(new AnonObserver<T>(onNext, onError, onCompleted));

		/// <summary>A yieldable that waits until the source ends, then hands its last value to onResult (or the error to onError, rethrown if none).</summary>
		public static Coroutine StartAsCoroutine<T>(this IObservable<T> source, Action<T> onResult, Action<Exception> onError = null) =>
			EngineLoop.StartCoroutine(Finish(new ObservableYieldInstruction<T>(source), onResult, onError ?? Throw));

		static IEnumerator Finish<T>(ObservableYieldInstruction<T> wait, Action<T> onResult, Action<Exception> onError)
		{
			yield return wait;
			if (wait.HasError) onError(wait.Error);
			else if (wait.HasResult) onResult(wait.Result);
		}

		/// <summary>
		/// A failing source only ends the wait here, and its error is kept. UniRx's
		/// ToYieldInstruction rethrows the error in the coroutine by default.
		/// </summary>
		public static CustomYieldInstruction ToYieldInstruction<T>(this IObservable<T> source) => new ObservableYieldInstruction<T>(source);
	}

	public static class DisposableExtensions
	{
		/// <summary>Disposes when the component's GameObject is destroyed (at once if it already is).</summary>
		public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
		{
			component.OnDestroyAsObservable().Subscribe(_ => disposable.Dispose());
			return disposable;
		}
	}

	public static class UnityUIComponentExtensions
	{
		public static IObservable<Unit> OnClickAsObservable(this Button button) => Rx.Create<Unit>(o =>
		{
			UnityAction call = () => o.OnNext(Unit.Default);
			button.onClick.AddListener(call);
			return () => button.onClick.RemoveListener(call);
		});

		public static IObservable<string> OnEndEditAsObservable(this InputField inputField) => Rx.Create<string>(o =>
		{
			UnityAction<string> call = o.OnNext;
			inputField.onEndEdit.AddListener(call);
			return () => inputField.onEndEdit.RemoveListener(call);
		});
	}
}
