// Stand-in for UnityEngine: the frame loop the host and tests drive at a fixed step, Time, Input and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>Unity's player loop: one Step is one frame of <see cref="FrameTime"/> seconds.</summary>
	public static class EngineLoop
	{
		public const float FrameTime = 1f / 60;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static int Deferred;
		internal static bool BuildingAsset;
		internal static event Action FrameStarted;
		internal static event Action FrameEnded;
		/// <summary>Raised by Reset: the stand-ins drop the work they hold for later.</summary>
		internal static event Action Resetting;

		/// <summary>Runs one frame: Start, triggers, Update, coroutines, LateUpdate, then the frame end (destroys, scene loads).</summary>
		public static void Step()
		{
			Time.Advance(FrameTime);
			Input.BeginFrame();
			FrameStarted?.Invoke();
			foreach (var mb in Live()) if (!mb.started) { mb.started = true; mb.Send("Start"); }
			Physics.Step();
			foreach (var mb in Live()) if (mb.started) mb.Send("Update");
			foreach (var c in coroutines.ToList()) if (c.lastFrame < Time.frameCount) c.Resume();
			foreach (var mb in Live()) if (mb.started) mb.Send("LateUpdate");
			FrameEnded?.Invoke();
			EndFrame();
		}

		public static void Run(float seconds)
		{
			for (float end = Time.unscaledTime + seconds - FrameTime / 2; Time.unscaledTime < end;) Step();
		}

		static IEnumerable<MonoBehaviour> Live() => behaviours.ToList().Where(x => !x.destroyed && x.isActiveAndEnabled);

		internal static void EndFrame()
		{
			while (destroyQueue.Count > 0)
			{
				var list = destroyQueue.ToList();
				destroyQueue.Clear();
				foreach (var o in list) Object.DestroyImmediate(o);
			}
			SceneManagement.SceneManager.LoadPending();
		}

		/// <summary>Awake and OnEnable for every live behaviour that is active and not yet woken.</summary>
		internal static void WakePending()
		{
			if (Deferred > 0) return;
			foreach (var go in objects.Where(x => x.transform.parent == null).ToList()) go.Wake();
		}

		/// <summary>Builds a prefab: its objects stay out of the scene and get no messages.</summary>
		internal static GameObject BuildAsset(Func<GameObject> build)
		{
			BuildingAsset = true;
			try { return build(); }
			finally { BuildingAsset = false; }
		}

		internal static Coroutine StartCoroutine(IEnumerator routine, MonoBehaviour owner = null)
		{
			var c = new Coroutine(routine, owner);
			coroutines.Add(c);
			c.Resume();
			return c;
		}

		/// <summary>Destroys every object, DontDestroyOnLoad ones included, and stops the coroutines.</summary>
		public static void Reset()
		{
			foreach (var go in objects.Where(x => x.transform.parent == null).ToList()) go.DestroyNow();
			coroutines.Clear();
			destroyQueue.Clear();
			Resetting?.Invoke();
		}
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1;
		public static int frameCount { get; private set; }

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			unscaledTime += step;
			deltaTime = step * timeScale;
			time += deltaTime;
		}
	}

	/// <summary>The mouse: the host or a test sets the button, the next frame sees it.</summary>
	public static class Input
	{
		static bool held, wasHeld, pending;

		public static Vector3 mousePosition { get; set; }
		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;
		public static bool GetMouseButtonUp(int button) => button == 0 && !held && wasHeld;
		public static void SetMouseButton(bool down) => pending = down;

		internal static void BeginFrame()
		{
			wasHeld = held;
			held = pending;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}


	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	/// <summary>A running routine; a nested IEnumerator runs to its end before the outer one goes on.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal readonly MonoBehaviour owner;
		float resumeAt;
		Func<bool> waiting;
		internal bool done;
		internal int lastFrame;

		internal Coroutine(IEnumerator routine, MonoBehaviour owner)
		{
			stack.Push(routine);
			this.owner = owner;
		}

		internal void Resume()
		{
			lastFrame = Time.frameCount;
			if (done || Time.time < resumeAt || (waiting != null && waiting())) return;
			if (owner != null && (owner.destroyed || !owner.gameObject.activeInHierarchy)) { Stop(); return; }
			waiting = null;
			while (stack.Count > 0)
			{
				bool next;
				try { next = stack.Peek().MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Stop(); return; }
				if (!next) { stack.Pop(); continue; }
				switch (stack.Peek().Current)
				{
					case IEnumerator nested: stack.Push(nested); continue;
					case WaitForSeconds w: resumeAt = Time.time + w.seconds; return;
					case Coroutine c: waiting = () => !c.done; return;
					case AsyncOperation op: waiting = () => !op.isDone; return;
					default: return;
				}
			}
			Stop();
		}

		void Stop()
		{
			done = true;
			EngineLoop.coroutines.Remove(this);
		}
	}
}
