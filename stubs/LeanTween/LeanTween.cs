// Replacement for LeanTween: linear tweens of scale, local position, Y rotation and UI alpha, run by the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class LeanTween
{
	static readonly List<LTDescr> tweens = new List<LTDescr>();

	static LeanTween()
	{
		EngineLoop.FrameStarted += Update;
		EngineLoop.Resetting += tweens.Clear;
	}

	static void Update()
	{
		foreach (var t in tweens.ToArray())
		{
			if (!t.live) continue;
			if (!t.owner) Remove(t);
			else if (t.Tick()) { Remove(t); t.Complete(); }
		}
	}

	static void Remove(LTDescr t)
	{
		t.live = false;
		tweens.Remove(t);
	}

	static LTDescr Add(GameObject go, UnityEngine.Object owner, Vector3 to, float time, Func<Vector3> get, Action<Vector3> set)
	{
		var t = new LTDescr(go, owner, to, time, get, set);
		if (time <= 0) set(to);
		tweens.Add(t);
		return t;
	}

	static LTDescr Add(GameObject go, UnityEngine.Object owner, float to, float time, Func<float> get, Action<float> set) =>
		Add(go, owner, new Vector3(to, 0, 0), time, () => new Vector3(get(), 0, 0), v => set(v.x));

	public static LTDescr scale(GameObject go, Vector3 to, float time) =>
		Add(go, go, to, time, () => go.transform.localScale, v => go.transform.localScale = v);

	public static LTDescr scale(RectTransform rt, Vector3 to, float time) => scale(rt.gameObject, to, time);

	public static LTDescr scaleY(GameObject go, float to, float time) => Add(go, go, to, time, () => go.transform.localScale.y, v =>
	{
		var s = go.transform.localScale;
		s.y = v;
		go.transform.localScale = s;
	});

	public static LTDescr rotateY(GameObject go, float to, float time) => Add(go, go, to, time, () => go.transform.localEulerAngles.y, v =>
	{
		var e = go.transform.localEulerAngles;
		e.y = v;
		go.transform.localEulerAngles = e;
	});

	public static LTDescr moveLocalY(GameObject go, float to, float time) => Add(go, go, to, time, () => go.transform.localPosition.y, v =>
	{
		var p = go.transform.localPosition;
		p.y = v;
		go.transform.localPosition = p;
	});

	public static LTDescr moveLocalZ(GameObject go, float to, float time) => Add(go, go, to, time, () => go.transform.localPosition.z, v =>
	{
		var p = go.transform.localPosition;
		p.z = v;
		go.transform.localPosition = p;
	});

	/// <summary>The alpha of the UI graphics on the object.</summary>
	public static LTDescr alpha(RectTransform rt, float to, float time) => Add(rt.gameObject, rt, to, time, () =>
	{
		var g = rt.GetComponents<Graphic>();
		return g.Length > 0 ? g[0].color.a : 1;
	}, v =>
	{
		foreach (var g in rt.GetComponents<Graphic>())
		{
			var c = g.color;
			c.a = v;
			g.color = c;
		}
	});

	public static LTDescr alphaCanvas(CanvasGroup cg, float to, float time) =>
		Add(cg.gameObject, cg, to, time, () => cg.alpha, v => cg.alpha = v);

	/// <summary>Stops the object's tweens without completing them.</summary>
	public static void cancel(GameObject go)
	{
		foreach (var t in tweens.ToArray()) if (ReferenceEquals(t.go, go)) Remove(t);
	}

	public static void cancel(RectTransform rt) => cancel(rt.gameObject);

	public static void cancelAll()
	{
		foreach (var t in tweens) t.live = false;
		tweens.Clear();
	}
}

/// <summary>A running tween; the setters return it for chaining.</summary>
public class LTDescr
{
	internal readonly GameObject go;
	internal readonly UnityEngine.Object owner;
	internal bool live = true;
	readonly Vector3 to;
	readonly float time;
	readonly Func<Vector3> get;
	readonly Action<Vector3> set;
	Vector3 from;
	float delay, passed;
	int pingPong;
	bool started, ignoreTimeScale;
	Action onStart, onComplete;

	internal LTDescr(GameObject go, UnityEngine.Object owner, Vector3 to, float time, Func<Vector3> get, Action<Vector3> set)
	{
		this.go = go;
		this.owner = owner;
		this.to = to;
		this.time = time;
		this.get = get;
		this.set = set;
	}

	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	/// <summary>
	/// In this stub the callback always gets null, whereas LeanTween passes the value set through
	/// setOnCompleteParam.
	/// </summary>
	public LTDescr setOnComplete(Action<object> onComplete) { this.onComplete = () => onComplete?.Invoke(null); return this; }
	public LTDescr setOnStart(Action onStart) { this.onStart = onStart; return this; }
	public LTDescr setDelay(float delay) { this.delay = delay; return this; }
	public LTDescr setIgnoreTimeScale(bool ignore) { ignoreTimeScale = ignore; return this; }

	/// <summary>Out to the target and back n times, then complete.</summary>
	public LTDescr setLoopPingPong(int n) { pingPong = n; return this; }

	/// <summary>One frame; true when the tween has ended.</summary>
	internal bool Tick()
	{
		passed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (passed < delay) return false;
		if (!started)
		{
			started = true;
			Call(onStart);
			if (!live || !owner) return false;
			from = get();
		}
		float p = time > 0 ? (passed - delay) / time : float.MaxValue;
		int legs = pingPong > 0 ? 2 * pingPong : 1;
		if (p >= legs)
		{
			set(pingPong > 0 ? from : to);
			return true;
		}
		int leg = (int)p;
		set(Vector3.Lerp(from, to, leg % 2 == 0 ? p - leg : 1 - (p - leg)));
		return false;
	}

	internal void Complete() => Call(onComplete);

	static void Call(Action a)
	{
		try { a?.Invoke(); }
		catch (Exception e) { Debug.LogException(e); }
	}
}
