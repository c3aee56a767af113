// Replacement for UniRx: core types (Unit, Subject, ReactiveProperty, disposables, observers) and the frame clock.
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using UnityEngine;
using RxSubjects = System.Reactive.Subjects;

namespace UniRx
{
	public readonly struct Unit : IEquatable<Unit>
	{
		public static readonly Unit Default;
		public bool Equals(Unit other) => true;
		public override bool Equals(object obj) => obj is Unit;
		public override int GetHashCode() => 0;
		public override string ToString() => "()";
		public static bool operator ==(Unit a, Unit b) => true;
		public static bool operator !=(Unit a, Unit b) => false;
	}

	public interface IConnectableObservable<T> : IObservable<T>
	{
		IDisposable Connect();
	}

	public class Subject<T> : IObservable<T>, IObserver<T>, IDisposable
	{
		readonly RxSubjects.Subject<T> inner = new RxSubjects.Subject<T>();
		public void OnNext(T value) => inner.OnNext(value);
		public void OnError(Exception error) => inner.OnError(error);
		public void OnCompleted() => inner.OnCompleted();
		public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
		public void Dispose() => inner.Dispose();
	}

	/// <summary>A value that gives its current value to each new subscriber and then each change.</summary>
	public class ReactiveProperty<T> : IObservable<T>, IDisposable
	{
		readonly RxSubjects.Subject<T> changed = new RxSubjects.Subject<T>();
		T value;

		public ReactiveProperty() { }
		public ReactiveProperty(T initialValue) => value = initialValue;

		public T Value
		{
			get => value;
			set
			{
				if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
				this.value = value;
				changed.OnNext(value);
			}
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			observer.OnNext(value);
			return changed.Subscribe(observer);
		}

		public void Dispose() => changed.OnCompleted();
		public override string ToString() => value == null ? "(null)" : value.ToString();
	}

	public sealed class SingleAssignmentDisposable : IDisposable
	{
		IDisposable current;
		public bool IsDisposed { get; private set; }

		public IDisposable Disposable
		{
			get => current;
			set
			{
				if (IsDisposed) { value?.Dispose(); return; }
				if (current != null) throw new InvalidOperationException("Disposable is already set");
				current = value;
			}
		}

		public void Dispose()
		{
			if (IsDisposed) return;
			IsDisposed = true;
			current?.Dispose();
		}
	}

	/// <summary>Observer from callbacks; stops after the first OnError (null tolerated) or OnCompleted.</summary>
	sealed class AnonObserver<T>(Action<T> onNext, Action<Exception> onError, Action onCompleted) : IObserver<T>
	{
		bool stopped;
		public void OnNext(T value) { if (!stopped) onNext(value); }
		public void OnError(Exception error) { if (stopped) return; stopped = true; onError(error); }
		public void OnCompleted() { if (stopped) return; stopped = true; onCompleted(); }
	}

	sealed class AnonObservable<T>(Func<IObserver<T>, IDisposable> subscribe) : IObservable<T>
	{
		public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer);
	}

	/// <summary>The observer a FromCoroutine body gets: ignores calls once stopped or disposed; disposing ends the coroutine.</summary>
	sealed class CoroutineObserver<T>(IObserver<T> target) : IObserver<T>, IDisposable
	{
		bool stopped;
		public bool Disposed { get; private set; }
		public void OnNext(T value) { if (!stopped && !Disposed) target.OnNext(value); }
		public void OnError(Exception error) { if (Stop()) target.OnError(error); }
		public void OnCompleted() { if (Stop()) target.OnCompleted(); }
		bool Stop() => !stopped && !Disposed && (stopped = true);
		public void Dispose() => Disposed = true;
	}

	sealed class Connectable<T>(RxSubjects.IConnectableObservable<T> inner) : IConnectableObservable<T>
	{
		public IDisposable Connect() => inner.Connect();
		public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
	}

	/// <summary>Waits until the source completes or fails, keeping its last value.</summary>
	sealed class ObservableYieldInstruction<T> : CustomYieldInstruction, IObserver<T>
	{
		public bool Done, HasResult, HasError;
		public T Result;
		public Exception Error;

		public ObservableYieldInstruction(IObservable<T> source) => source.Subscribe(this);
		public override bool keepWaiting => !Done;
		public void OnNext(T value) { if (!Done) { HasResult = true; Result = value; } }
		public void OnError(Exception error) { if (!Done) { Done = HasError = true; Error = error; } }
		public void OnCompleted() => Done = true;
	}

	/// <summary>Engine frame clock: a virtual-time scheduler on Time.time plus frame-count delays, stepped by EngineLoop.FrameStarted.</summary>
	static class FrameClock
	{
		public static HistoricalScheduler Scheduler { get; private set; }
		static readonly List<(long At, Action Run)> pending = new List<(long, Action)>();
		static DateTimeOffset target;
		static float last;
		static long frame;

		static FrameClock()
		{
			last = Time.time;
			target = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero) + TimeSpan.FromSeconds(last);
			Scheduler = new HistoricalScheduler(target);
			EngineLoop.FrameStarted += Tick;
			EngineLoop.Resetting += () => { Scheduler = new HistoricalScheduler(target); pending.Clear(); };
		}

		/// <summary>
		/// DelayFrame passes its count here, so a negative count waits one frame, whereas UniRx's
		/// DelayFrame throws on a negative count.
		/// </summary>
		public static void After(int frames, Action run) => pending.Add((frame + Math.Max(frames, 1), run));

		static void Tick()
		{
			frame++;
			if (Time.time > last) target += TimeSpan.FromSeconds(Time.time - last);
			last = Time.time;
			if (target > Scheduler.Clock)
				try { Scheduler.AdvanceTo(target); }
				catch (Exception e) { Scheduler.Stop(); Debug.LogException(e); }
			var due = pending.FindAll(p => p.At <= frame);
			pending.RemoveAll(p => p.At <= frame);
			foreach (var p in due)
				try { p.Run(); }
				catch (Exception e) { Debug.LogException(e); }
		}
	}
}
