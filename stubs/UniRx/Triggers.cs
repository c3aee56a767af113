// Replacement for UniRx.Triggers: per-GameObject trigger components turning engine messages into observables.
using System;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx.Triggers
{
	public class ObservableUpdateTrigger : MonoBehaviour
	{
		internal readonly Subject<Unit> subject = new Subject<Unit>();
		void Update() => subject.OnNext(Unit.Default);
		void OnDestroy() => subject.OnCompleted();
	}

	public class ObservableEnableTrigger : MonoBehaviour
	{
		internal readonly Subject<Unit> subject = new Subject<Unit>();
		void OnEnable() => subject.OnNext(Unit.Default);
		void OnDestroy() => subject.OnCompleted();
	}

	public class ObservableDestroyTrigger : MonoBehaviour
	{
		internal readonly Subject<Unit> subject = new Subject<Unit>();
		internal bool called;
		bool awake;

		void Awake() => awake = true;

		/// <summary>An object never activated gets no OnDestroy, so it is polled until destroyed.</summary>
		internal void Watch()
		{
			if (awake || called) return;
			if (this == null) OnDestroy(); else FrameClock.After(1, Watch);
		}

		void OnDestroy()
		{
			if (called) return;
			called = true;
			subject.OnNext(Unit.Default);
			subject.OnCompleted();
		}
	}

	public class ObservableTriggerTrigger : MonoBehaviour
	{
		internal readonly Subject<Collider> enter = new Subject<Collider>(), exit = new Subject<Collider>();
		void OnTriggerEnter(Collider other) => enter.OnNext(other);
		void OnTriggerExit(Collider other) => exit.OnNext(other);
		void OnDestroy() { enter.OnCompleted(); exit.OnCompleted(); }
	}

	public static class ObservableTriggerExtensions
	{
		static T Get<T>(GameObject gameObject) where T : Component
		{
			var t = gameObject.GetComponent<T>();
			return t != null ? t : gameObject.AddComponent<T>();
		}

		/// <summary>
		/// This stub neither checks for a null component nor a missing GameObject, unlike UniRx,
		/// which returns an empty sequence for either.
		/// </summary>
		public static IObservable<Unit> UpdateAsObservable(this Component component) => component.gameObject.UpdateAsObservable();
		public static IObservable<Unit> UpdateAsObservable(this GameObject gameObject) => Get<ObservableUpdateTrigger>(gameObject).subject;
		public static IObservable<Unit> OnEnableAsObservable(this Component component) => Get<ObservableEnableTrigger>(component.gameObject).subject;
		public static IObservable<Collider> OnTriggerEnterAsObservable(this Component component) => component.gameObject.OnTriggerEnterAsObservable();
		public static IObservable<Collider> OnTriggerEnterAsObservable(this GameObject gameObject) => Get<ObservableTriggerTrigger>(gameObject).enter;
		public static IObservable<Collider> OnTriggerExitAsObservable(this Component component) => component.gameObject.OnTriggerExitAsObservable();
		public static IObservable<Collider> OnTriggerExitAsObservable(this GameObject gameObject) => Get<ObservableTriggerTrigger>(gameObject).exit;

		/// <summary>Emits and completes when the GameObject is destroyed; at once if it already is.</summary>
		public static IObservable<Unit> OnDestroyAsObservable(this Component component)
		{
			if (component == null || component.gameObject == null) return Rx.Return(Unit.Default);
			var t = Get<ObservableDestroyTrigger>(component.gameObject);
			t.Watch();
			return t.called ? Rx.Return(Unit.Default) : t.subject;
		}
	}
}
